using UnityEngine;
using System.Collections;

namespace GarlaTro.Molotov
{
    public class NavMeshObstacleController : MonoBehaviour
    {
        public UnityEngine.AI.NavMeshObstacle navMeshObstacle; // Assign this in the inspector or via script

        public float minEnableDelay = 1.5f;  // Min delay in seconds
        public float maxEnableDelay = 2.5f;  // Max delay in seconds

        void Start()
        {
            // With no obstacle assigned, nothing is ever enabled.
            if (navMeshObstacle != null)
                StartCoroutine(EnableNavMeshObstacleWithDelay());
        }

        IEnumerator EnableNavMeshObstacleWithDelay()
        {
            // Random for Post-Ignition Navmesh Obstacle
            float delay = Random.Range(minEnableDelay, maxEnableDelay);

            // Disabling or destroying this object during the wait stops the coroutine, leaving the
            // obstacle off.
            yield return new WaitForSeconds(delay);
            navMeshObstacle.enabled = true;
        }
    }
}
