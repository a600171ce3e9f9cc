using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// A gift the game's managers sent: id, gt (game element or currency), gv (quantity), msg.
/// </summary>
public class ServerGift
{
	public string Id;
	public string GameElementOrCurrency;
	public int Quantity;
	public string Message;

	public ServerGift(IDictionary<string, object> data)
	{
		Id = BaseModel.GetString(data, "id");
		GameElementOrCurrency = BaseModel.GetString(data, "gt");
		Quantity = BaseModel.GetInt(data, "gv");
		Message = BaseModel.GetString(data, "msg");
	}

	public static List<ServerGift> GetServerGiftsFromJsonArray(JsonArray gifts)
	{
		List<ServerGift> list = new List<ServerGift>();
		foreach(object gift in gifts)
		{
			list.Add(new ServerGift(gift as IDictionary<string, object>));
		}
		return list;
	}
}
