using UnityEngine;

/// <summary>
/// Filled sprite is similar to texture's FilledMode.Cut option, but with more options.
/// </summary>

[ExecuteInEditMode]
public class UIFilledSprite : UISprite
{
    /// <summary>
    /// This sprite always reports Filled as its type.
    /// </summary>
    public override Type type { get { return Type.Filled; } }
}
