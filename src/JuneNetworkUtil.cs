using System;

/// <summary>
/// Finds the Photon cloud region to play in. No region is pinged here: the best region is the one
/// nearest the device's time zone (Americas: us, Japan: jp, rest of Asia/Oceania: asia, else eu).
/// </summary>
public static class JuneNetworkUtil
{
	static CloudRegionCode m_BestRegionCode = CloudRegionCode.none;

	/// <summary>
	/// none until GetRegionsAndFindBest has run.
	/// </summary>
	public static CloudRegionCode BestRegionCode
	{
		get { return m_BestRegionCode; }
	}

	public static void GetRegionsAndFindBest(Action onComplete)
	{
		double offsetHours = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
		if(offsetHours <= -3)
			m_BestRegionCode = CloudRegionCode.us;
		else if(offsetHours == 9)
			m_BestRegionCode = CloudRegionCode.jp;
		else if(offsetHours >= 5)
			m_BestRegionCode = CloudRegionCode.asia;
		else
			m_BestRegionCode = CloudRegionCode.eu;

		Util.Log("[JuneNetworkUtil] Best region: " + m_BestRegionCode);
		if(onComplete != null)
			onComplete();
	}
}
