/*
 * Each time its object is enabled during play, starts the assigned particle system or, if none is
 * set, one on the same object.
 */
using UnityEngine;

public class PlayOnEnable : MonoBehaviour
{
    public ParticleSystem Ps;

    private void Awake()
    {
        if (Ps == null) Ps = GetComponent<ParticleSystem>();
    }
    private void OnEnable()
    {
        if (!UnityEngine.Application.isPlaying) return;
        if (Ps != null) Ps.Play();
    }
}
