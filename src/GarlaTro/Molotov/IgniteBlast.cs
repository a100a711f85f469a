using UnityEngine;
using FistVR;

namespace GarlaTro.Molotov {
    // A script that ignites all flammable objects around it; however, does not ignite anything hidden behind a blocker.
    public class IgniteBlast : MonoBehaviour
    {
        public float Radius = 5f; // Blast radius for ignition
        public LayerMask Mask_Blockers; // LayerMask to check for obstacles (walls, etc.)

        void Start()
        {
            TriggerIgnition();
        }

        private void TriggerIgnition()
        {
            // Find all objects within the radius
            Collider[] colliders = Physics.OverlapSphere(transform.position, Radius);

            foreach (var collider in colliders)
            {
                // Check line of sight between the explosion and the object
                RaycastHit hit;
                Vector3 directionToObject = collider.transform.position - transform.position;
                float distanceToObject = directionToObject.magnitude;

                // The ray aims at the collider's transform position, not its surface; an object
                // whose pivot sits behind a wall is skipped even if part of it is exposed.
                if (Physics.Raycast(transform.position, directionToObject, out hit, distanceToObject, Mask_Blockers))
                {
                    // If the hit is not the same object, it means something is in the way (wall, etc.)
                    if (hit.collider != collider)
                    {
                        continue; // Skip this object, it's behind a wall
                    }
                }

                // Now check if the object has FVRIgnitable component
                FVRIgnitable ignitable = collider.GetComponent<FVRIgnitable>();
                // The ignitable is often on the rigidbody root rather than the collider's own
                // object, so the root is tried second.
                if (ignitable == null && collider.attachedRigidbody != null)
                {
                    ignitable = collider.attachedRigidbody.GetComponent<FVRIgnitable>();
                }

                // If ignitable, ignite it
                if (ignitable != null)
                {
                    FXM.Ignite(ignitable, 200f);  // Ignite the object
                }

                // Now check if the object has IFVRDamageable component
                IFVRDamageable damageable = collider.GetComponent<IFVRDamageable>();
                // Damage is sent separately from ignition, so a target can be both damageable and
                // ignitable and receive both.
                if (damageable != null) {
                    Damage d = new Damage();
                    // 31 sits just above the 30 threshold that IgniteMod.Damage uses to set itself
                    // alight, so another bottle in range catches fire.
                    d.Dam_Thermal = 31f;                // Just above the ignition temperature
                    d.Class = Damage.DamageClass.Environment; // Set as environmental damage
                    damageable.Damage(d);
                }
            }
        }

        // Visualize the sphere gizmo for debugging
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, Radius);
        }
    }
}
