using UnityEngine;

/// <summary>
/// Serializable so each track's entry can be filled in the inspector, pairing a MapNames value with
/// its background.
/// </summary>
[System.Serializable]
public class BackgroundImage 
{
    /// <summary>
    /// name for this map
    /// </summary>
    public MapNames MapName;
    /// <summary>
    /// material for this map
    /// </summary>
    public Material BackgroundMaterial;
    /// <summary>
    /// texture for this map
    /// </summary>
    public Texture BackgroundTexture;
}
