/*
 * A plain class with empty Start and Update methods and no state.
 */
using UnityEngine;

public class UtilityFunctions
{
    void Start()
    {
    }

    void Update()
    {
    }
}
