/*
 * On every enable, moves First through Fourth onto the matching anchor positions, restoring the
 * podium layout each time it is shown.
 */
using UnityEngine;

public class Podium : MonoBehaviour {

    public Transform Anchor1;
    public Transform Anchor2;
    public Transform Anchor3;
    public Transform Anchor4;

    public Transform First;
    public Transform Second;
    public Transform Third;
    public Transform Fourth;

    public void OnEnable()
    {
        First.transform.position = Anchor1.position;
        Second.transform.position = Anchor2.position;
        Third.transform.position = Anchor3.position;
        Fourth.transform.position = Anchor4.position;
    }
	
}
