using System.Collections.Generic;
using UnityEngine;
// Poll-based self-disable for SHARED particle prefabs used as impact / sub-emit effects.
//
// Behaviour:
//   - OnEnable: Play() the system; (re)arm.
//   - Update: poll every PollInterval. Once the system has shown emission and then has no
//     particles alive, Stop() it. A system without a non-particle parent disables this
//     component; otherwise, once every system, ribbon and playing audio source under the
//     parent is done for ParkDelay seconds, the parent is deactivated and parked.
//   - Parked instances are kept in a bounded list; the oldest beyond MaxParkedInstances
//     are destroyed.
public class StopDisableWhenDone : MonoBehaviour
{
    // Static switch: when true, the main camera is given a depth texture for soft particles.
    public static bool EnsureSoftParticles = true;

    /// <summary>
    /// Shared by all instances; holds deactivated roots in parking order, oldest first.
    /// </summary>
    private readonly static List<GameObject> s_parkedInstances = new List<GameObject>();
    private const int MaxParkedInstances = 8;

    public ParticleSystem Ps;
    public float PollInterval = 0.25f;
    public float ParkDelay = 2.0f;

    private float nextPoll;
    // Emission must be observed before a system counts as disposable.
    private bool seenEmission;

    private float parkAt;
    private bool parking;

    void Awake()
    {
        if (Ps == null) Ps = GetComponent<ParticleSystem>();
    }

    // Soft particles require a depth texture; only ever adds Depth to the main camera.
    private static void RequireDepthFade()
    {
        // Only adds Depth; other depth texture flags already set on the camera are kept.
        if (!(EnsureSoftParticles && Application.isPlaying)) return;
        Camera cam = Camera.main;
        if (cam != null && (cam.depthTextureMode & DepthTextureMode.Depth) != DepthTextureMode.Depth)
            cam.depthTextureMode |= DepthTextureMode.Depth;
    }
    void OnEnable()
    {
        RequireDepthFade();
        if (Ps != null) Ps.Play();
        seenEmission = false;
        parking = false;
        // A reused root leaves the pool as soon as it is active again, so it cannot be evicted and
        // destroyed while in use.
        UntrackParked(transform.parent != null ? transform.parent.gameObject : gameObject);
        nextPoll = UnityEngine.Time.time + PollInterval;
    }
    void Update()
    {
        if (!Application.isPlaying) return;
        if (Ps == null) return;
        if (UnityEngine.Time.time < nextPoll) return;
        nextPoll = UnityEngine.Time.time + PollInterval;

        // Any living particle re-arms the component and cancels a pending park.
        if (Ps.particleCount > 0)
        {
            seenEmission = true;
            parking = false;
        }
        // This keeps a system that has not yet emitted, for example one still in its start delay,
        // from being treated as finished.
        if (!seenEmission || Ps.IsAlive()) return;

        Ps.Stop();
        Transform parent = transform.parent;
        // With no parent, or a parent that is itself a particle system, there is no root to park,
        // so this component just turns itself off.
        if (parent == null || parent.GetComponent<ParticleSystem>() != null)
        {
            enabled = false;
        }
        else if (!AllSystemsDone(parent))
        {
            // Something under the root is still busy, so the ParkDelay countdown starts over once
            // it is done.
            parking = false;
        }
        else if (!parking)
        {
            parking = true;
            parkAt = UnityEngine.Time.time + ParkDelay;
        }
        else if (UnityEngine.Time.time >= parkAt)
        {
            ParkInstance(parent.gameObject);
        }
    }

    // Park for pool reuse: deactivate the root and keep it in the bounded list.
    static void ParkInstance(GameObject root)
    {
        UntrackParked(root);
        root.SetActive(false);
        s_parkedInstances.Add(root);

        // Keeps at most 8 parked roots; adding a ninth destroys the oldest.
        while (s_parkedInstances.Count > MaxParkedInstances)
        {
            GameObject evicted = s_parkedInstances[0];
            s_parkedInstances.RemoveAt(0);
            if (evicted != null) Destroy(evicted);
        }
    }

    static void UntrackParked(GameObject root)
    {
        // Iterates backwards so RemoveAt keeps the indices still to be visited; also drops entries
        // whose objects were destroyed.
        for (int i = s_parkedInstances.Count - 1; i >= 0; i--)
        {
            GameObject candidate = s_parkedInstances[i];
            if (candidate == null || candidate == root)
                s_parkedInstances.RemoveAt(i);
        }
    }

    static bool AllSystemsDone(Transform root)
    {
        foreach (ParticleSystem system in root.GetComponentsInChildren<ParticleSystem>(true))
        {
            if (!SystemDone(system, 0)) return false;
        }

        CryRibbon[] ribbons = root.GetComponentsInChildren<CryRibbon>(true);
        for (int i = 0; i < ribbons.Length; i++)
        {
            if (ribbons[i] != null && ribbons[i].IsBusy) return false;
        }

        AudioSource[] sources = root.GetComponentsInChildren<AudioSource>(true);
        for (int i = 0; i < sources.Length; i++)
        {
            // Inactive sources are skipped so a disabled child cannot block parking.
            if (!sources[i].gameObject.activeInHierarchy) continue;
            if (sources[i].isPlaying) return false;
        }
        return true;
    }

    static bool SystemDone(ParticleSystem ps, int depth)
    {
        // Caps the walk up through parent systems at 8 levels.
        if (depth > 8) return true;
        if (ps == null || !ps.gameObject.activeInHierarchy) return true;
        if (ps.IsAlive()) return false;
        // A looping system never counts as done.
        if (ps.main.loop) return false;

        ParticleSystem.MinMaxCurve startDelay = ps.main.startDelay;
        // A random or curve start delay has no fixed end time, so the system is kept alive.
        if (startDelay.mode != ParticleSystemCurveMode.Constant) return false;
        // Done once time has reached delay plus duration, within 0.05 s; with a delay of 1 and a
        // duration of 2, that is time 2.95.
        if (ps.time >= startDelay.constant + ps.main.duration - 0.05f) return true;
        // Past 0.05 s but before the end means the system is still running.
        if (ps.time > 0.05f) return false;

        // Not started yet: done only if the parent system that drives it is done.
        Transform parent = ps.transform.parent;
        ParticleSystem parentPs = parent != null ? parent.GetComponent<ParticleSystem>() : null;
        if (parentPs == null) return false;
        return SystemDone(parentPs, depth + 1);
    }
}
