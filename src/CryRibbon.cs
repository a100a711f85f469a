using UnityEngine;

// A ribbon trailing its object: wherever the object has moved to, it lays a point that fades
// Lifetime seconds later, timed on CryEditClock.
public class CryRibbon : MonoBehaviour
{
    public float Lifetime = 1.0f;

    private Vector3 lastPoint;
    private float lastPointTime = float.NegativeInfinity;

    // Points fade in the order they were laid, so the ribbon is busy until the newest one fades.
    public bool IsBusy => CryEditClock.Now < lastPointTime + Lifetime;

    void OnEnable()
    {
        lastPoint = transform.position;
    }

    void Update()
    {
        if (transform.position == lastPoint) return;
        lastPoint = transform.position;
        lastPointTime = CryEditClock.Now;
    }
}
