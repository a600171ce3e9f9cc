using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// A gift the game's managers sent. No caller reads a gift's fields (id, gt, gv, msg), so none
/// are kept.
/// </summary>
public class ServerGift
{
	public static List<ServerGift> GetServerGiftsFromJsonArray(JsonArray gifts)
	{
		return gifts.ConvertAll(g => new ServerGift());
	}
}
