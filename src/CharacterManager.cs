/*
 * Loads the character list from the "Characters" resource on first use and answers lookups over
 * that one cached list. Each lookup scans the list in order and returns the first match, or null
 * when nothing matches.
 */
using System.Collections.Generic;

/// <summary>
/// The characters of Resources/Characters.xml.
/// </summary>
public static class CharacterManager
{
	static List<Character> s_Characters;

	static List<Character> Characters
	{
		get
		{
			if(s_Characters == null)
			{
				// Deserialized only once, so the lookups below and the copies made by
				// AllCharacters all read this same list.
				s_Characters = Util.DeSerializeFromResource<List<Character>>("Characters");
			}
			return s_Characters;
		}
	}

	/// <summary>
	/// A new list each time: callers reorder and clear what they get.
	/// </summary>
	public static List<Character> AllCharacters
	{
		get { return new List<Character>(Characters); }
	}

	public static List<Character> PurchasedCharacters
	{
		// Filtered again on each read, so the result follows IsPurchased as it is at the time of
		// the call.
		get { return Characters.FindAll(c => c.IsPurchased); }
	}

	public static Character GetCharacterById(string id)
	{
		return Characters.Find(c => c.Id == id);
	}

	public static Character GetCharacterByName(string name)
	{
		return Characters.Find(c => c.Name == name);
	}

	public static Character GetCharacterByAtlas(string atlas)
	{
		return Characters.Find(c => c.CharacterAtlas == atlas);
	}

	public static Character GetCharacterByNameOrAtlas(string nameOrAtlas)
	{
		return GetCharacterByName(nameOrAtlas) ?? GetCharacterByAtlas(nameOrAtlas);
	}
}
