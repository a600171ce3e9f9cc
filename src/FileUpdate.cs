using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// A data file the server has a newer copy of: fn (name), url, no (update number).
/// </summary>
public class FileUpdate
{
	public string FileName;
	public string Url;
	public int UpdateNo;

	public FileUpdate(IDictionary<string, object> data)
	{
		FileName = BaseModel.GetString(data, "fn");
		Url = BaseModel.GetString(data, "url");
		UpdateNo = BaseModel.GetInt(data, "no");
	}

	public static List<FileUpdate> GetFileUpdatesFromArray(JsonArray updates)
	{
		List<FileUpdate> list = new List<FileUpdate>();
		foreach(object update in updates)
		{
			list.Add(new FileUpdate(update as IDictionary<string, object>));
		}
		return list;
	}
}
