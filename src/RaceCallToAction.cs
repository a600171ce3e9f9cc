using System.Collections.Generic;

/// <summary>
/// The podium's call to action after a race: title, desc, pic (sprite name or picture URL), rank
/// (rank text), shield (league icon) and arrow (up_arrow,
/// down_arrow or middle_arrow: how the rank moved).
/// </summary>
public class RaceCallToAction
{
	public string Title;
	public string Description;
	public string Picture;
	public string RankText;
	public string ShieldIcon;
	public string Arrow;

	public RaceCallToAction(IDictionary<string, object> data)
	{
		Title = BaseModel.GetString(data, "title");
		Description = BaseModel.GetString(data, "desc");
		Picture = BaseModel.GetString(data, "pic");
		RankText = BaseModel.GetString(data, "rank");
		ShieldIcon = BaseModel.GetString(data, "shield");
		Arrow = BaseModel.GetString(data, "arrow");
	}

	public bool IsOnlinePicture
	{
		get { return Picture != null && Picture.StartsWith("http"); }
	}
}
