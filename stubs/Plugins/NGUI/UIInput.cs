// Stand-in for the NGUI UI library (UIInput): a text field that keeps its text and focus.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public string text = "";
	public bool selected;
}
