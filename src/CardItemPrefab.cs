/*
 * Holds references to a card entry's icon, count label and count object.
 */
using UnityEngine;

public class CardItemPrefab : MonoBehaviour
{
    public UISprite Icon;
    public UILabel Count;
    public GameObject CountObject;
}
