/// <summary>
/// Kinds of video zone, with None as the zero default value.
/// </summary>
public enum ADCVideoZoneType
{
	None = 0,
	Interstitial = 1,
	V4VC = 2
}
