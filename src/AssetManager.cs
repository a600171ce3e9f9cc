/*
 * Persistent singleton that finds character skeleton data and card textures by name. Regular
 * skeletons load from Resources, while front skeletons and cards are searched in lists assigned in
 * the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AssetManager : MonoBehaviour
{
	public List<SkeletonDataAsset> m_CharacterSkeletons;

	public List<SkeletonDataAsset> m_FrontCharacterSkeletons;

	public List<Material> m_Materials;

	public List<Texture> m_Cards;
	
	public static AssetManager Instance;

	void Awake()
	{
		// Each new instance overwrites Instance, and DontDestroyOnLoad keeps this object across
		// scene loads.
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public SkeletonDataAsset GetSkeletonDataForCharacter(string characterAtlasName)
	{
		string dataName = string.Format("{0}SkeletonData", characterAtlasName);


		// Character Hero loads CharacterSkeletonData/HeroSkeletonData from Resources.
		SkeletonDataAsset data = Resources.Load<SkeletonDataAsset>(string.Format("CharacterSkeletonData/{0}", dataName));
		return data;
	}

	public SkeletonDataAsset GetSkeletonDataForFrontCharacter(string characterAtlasName)
	{
		SkeletonDataAsset data = null;

		string dataName = string.Format("{0}FrontSkeletonData", characterAtlasName);
		
		for (int i = 0; i < m_FrontCharacterSkeletons.Count; i++)
		{
			// Case-insensitive match on the asset name; the first match is returned, otherwise
			// null.
			if (m_FrontCharacterSkeletons[i].name.ToLower() == dataName.ToLower())
			{
				data = m_FrontCharacterSkeletons[i];
				break;
			}
		}
		
		return data;
	}


	public Texture GetCardByName(string name)
	{
		return Util.FirstOrDefault(m_Cards, x => x.name == name);
	}

	public Texture GetCardById(string cardId)
	{

		var card = CardManager.GetCardById(cardId);
		// Resolves the card definition first, then looks up the texture named by its CardImage.
		return GetCardByName(card.CardImage);

	}

}
