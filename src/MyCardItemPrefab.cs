/*
 * Holds a card item's count and locked-state UI references.
 */
using UnityEngine;

public class MyCardItemPrefab : MonoBehaviour {
    public GameObject CountDetails;
    public UILabel Count;
    public GameObject Locked;
    public UILabel LockedMessage;
}
