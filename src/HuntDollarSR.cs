using System.Collections;
using System.Collections.Generic;
using FistVR;
using UnityEngine;

// After a short delay, renames this object and every object holding one of its colliders

public class HuntDollarSR : MonoBehaviour
{
    IEnumerator Start()
    {
        // Waits three seconds after spawn before renaming.
        yield return new WaitForSeconds(3f);
        var briquetteName = "CharcoalBriquette(Clone)";
        gameObject.name = briquetteName;
        // The true argument includes inactive children, so disabled colliders are renamed as well.
        var colliders = GetComponentsInChildren<Collider>(true);
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].gameObject.name = briquetteName;
        }
    }
}
