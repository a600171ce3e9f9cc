// Stand-in for the NGUI UI library (Localization): the chosen language; no language files are loaded.
public static class Localization
{
	public static string[] knownLanguages;
	public static string language = "English";
}
