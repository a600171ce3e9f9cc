/*
 * Runs one coroutine on this object and destroys the object once that coroutine finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutinerInstance : MonoBehaviour {
    public Coroutine ProcessWork(IEnumerator iterationResult) {
        return StartCoroutine(DestroyWhenComplete(iterationResult));
    }

    public IEnumerator DestroyWhenComplete(IEnumerator iterationResult) {
        yield return StartCoroutine(iterationResult);
        Destroy(gameObject);
    }
}
