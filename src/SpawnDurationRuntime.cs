using UnityEngine;

// Runtime helper for sub-emitters that own their duration.
//   OnEnable: enable the emission module and schedule a stop of emission
//             after Delay + Duration, relative to enable time.
public class SpawnDurationRuntime : MonoBehaviour
{
    public float Delay;
    public float Duration;

    private ParticleSystem ps;

    private void Awake()
    {
        ps = GetComponent<ParticleSystem>();
    }

    private void OnEnable()
    {
        if (ps == null) ps = GetComponent<ParticleSystem>();
        if (ps != null)
        {
            var em = ps.emission;
            em.enabled = true;
        }
        // Re-enabling clears a pending stop, so the timer always counts from the latest enable.
        CancelInvoke();
        // A Duration of zero or less leaves the system emitting without a scheduled stop.
        if (Duration > 0f) Invoke("StopEmission", Delay + Duration);
    }

    private void StopEmission()
    {
        // Only emission stops; particles already alive finish their lifetime.
        if (ps != null) ps.Stop(false, ParticleSystemStopBehavior.StopEmitting);
    }
}
