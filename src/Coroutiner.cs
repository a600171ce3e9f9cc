using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Creates an empty game object with a CoroutinerInstance to allow for calling coroutines from classes
// that are not Monobehavior children.
public class Coroutiner {
    /// <summary>
    /// Each call makes its own "Coroutiner" game object, which CoroutinerInstance destroys once the
    /// routine ends, so callers need not clean up.
    /// </summary>
    public static CoroutinerInstance StartCoroutine(IEnumerator iterationResult) {
        var coroutinerGameObject = new GameObject("Coroutiner");
        var coroutinerInstance = coroutinerGameObject.AddComponent(typeof(CoroutinerInstance)) as CoroutinerInstance;
        coroutinerInstance.ProcessWork(iterationResult);

        return coroutinerInstance;
    }
}
