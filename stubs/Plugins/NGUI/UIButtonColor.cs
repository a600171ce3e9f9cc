// Stand-in for the NGUI UI library (UIButtonColor): the hover/press tint, nothing to draw here.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
}
