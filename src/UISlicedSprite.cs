using UnityEngine;

/// <summary>
/// Sliced sprite has its own drawing procedure that preserves the border at all times.
/// </summary>

[ExecuteInEditMode]
public class UISlicedSprite : UISprite
{
    /// <summary>
    /// This sprite always reports Sliced as its type.
    /// </summary>
    public override Type type { get { return Type.Sliced; } }
    public void JuneMakePixelPerfect() { }
}
