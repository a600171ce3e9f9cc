/*
 * Holds a card's sprite name, name and count as inspector-set data.
 */
using UnityEngine;

public class CardItem : MonoBehaviour
{
    public string SpriteName;
    public string Name;
    public int Count;
}
