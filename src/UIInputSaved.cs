using UnityEngine;

/// <summary>
/// This script should be attached to an input control that you mean to save when you leave (or pause) the current scene.
/// </summary>

public class UIInputSaved : UIInput { }
