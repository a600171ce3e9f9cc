/*
 * Holds a video zone's id and type, both set by the constructor; zoneId otherwise starts as an
 * empty string.
 */
using System;

public class ADCVideoZone
{
	public ADCVideoZoneType zoneType;
	public String zoneId = string.Empty;

	public ADCVideoZone (String newZoneId, ADCVideoZoneType newVideoZoneType)
	{
		zoneId = newZoneId;
		zoneType = newVideoZoneType;
	}
}


internal class UnusedMarker
{
}
