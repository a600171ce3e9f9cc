/// <summary>
/// Available options: Transform, RectTransform.
/// </summary>
public enum OnSerializeTransform
{
    /// <summary>
    /// All is 4, after the single and combined options.
    /// </summary>
    OnlyPosition = 0,
    OnlyRotation = 1,
    OnlyScale = 2,
    PositionAndRotation = 3,
    All = 4,
}
