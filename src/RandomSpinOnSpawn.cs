/*
 * On start, turns a rigidbody object to a random heading about Y and gives it one impulse spin.
 */
using UnityEngine;

public class RandomSpinOnSpawn : MonoBehaviour
{
    private Rigidbody rb;
    public float spinForce = 0.5f;
    public Vector3 torqueAxis = new Vector3(1f, 0f, 0f);

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            transform.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
            // Normalizing lets spinForce alone set the impulse size; a zero axis gives no spin.
            rb.AddTorque(torqueAxis.normalized * spinForce, ForceMode.Impulse);
        }
    }
}
