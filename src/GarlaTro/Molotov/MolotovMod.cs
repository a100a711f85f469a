using UnityEngine;
using FistVR;

namespace GarlaTro.Molotov {
    // The bottle itself: a hard enough hit breaks it, and a lit bottle leaves its fire blast where it broke.
    public class MolotovMod : FVRPhysicalObject
    {
        public GameObject FireBlastPrefab; // Spawned where the bottle breaks, if it was on fire
        public float BreakThreshold = 100f; // Kinetic damage that breaks the bottle

        private bool isBroken;

        // Relayed by IgniteMod, which also lights the bottle on thermal damage; only the hit matters here
        public void Damage(Damage d)
        {
            if (isBroken || d.Dam_TotalKinetic < BreakThreshold) return;
            isBroken = true;

            FVRIgnitable ignitable = GetComponent<FVRIgnitable>();
            if (ignitable != null && ignitable.IsOnFire() && FireBlastPrefab != null)
            {
                Instantiate(FireBlastPrefab, transform.position, Quaternion.identity); // The fire stands upright
            }

            Destroy(gameObject);
        }
    }
}
