using System.Collections.Generic;

/// <summary>
/// The power cards the player holds: card id to count.
/// </summary>
public class Cards : Dictionary<string, int>
{
	public Cards(List<string> cards)
	{
		foreach(string card in cards)
		{
			AddCard(card, 1);
		}
	}

	public int TotalCardCount
	{
		get
		{
			int total = 0;
			foreach(int count in Values)
			{
				total += count;
			}
			return total;
		}
	}

	public int GetCardCount(string cardId)
	{
		int count;
		return TryGetValue(cardId, out count) ? count : 0;
	}

	public void AddCard(string cardId, int count)
	{
		this[cardId] = GetCardCount(cardId) + count;
	}

	/// <summary>
	/// Uses one of each given card; a card used up leaves the collection.
	/// </summary>
	public void ConsumeCards(string[] cardIds)
	{
		foreach(string cardId in cardIds)
		{
			if(ContainsKey(cardId) && --this[cardId] <= 0)
			{
				Remove(cardId);
			}
		}
	}
}
