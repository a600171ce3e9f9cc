// Stand-in for the NGUI UI library (UISlider): keeps its value, 0 to 1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public float sliderValue = 1f;
}
