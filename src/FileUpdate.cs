using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// A data file the server has a newer copy of. No caller reads an update's fields (fn, url, no),
/// so none are kept.
/// </summary>
public class FileUpdate
{
	public static List<FileUpdate> GetFileUpdatesFromArray(JsonArray updates)
	{
		return updates.ConvertAll(u => new FileUpdate());
	}
}
