/*
 * On start, adds a fully 3D AudioSource and plays one randomly chosen clip once at a random pitch;
 * with no clips, nothing is added.
 */
using UnityEngine;

public class PlayRandomSoundOnSpawn : MonoBehaviour
{
    public AudioClip[] spawnSounds;
    private AudioSource audioSource;
    public float volume = 1.0f;

    [Header("Pitch Settings")]
    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;

    private void Start()
    {
        if (spawnSounds.Length > 0)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.spatialBlend = 1f;
            audioSource.volume = volume;

            AudioClip chosenSound = spawnSounds[Random.Range(0, spawnSounds.Length)];
            // The float Range includes both ends, so the default pitch lies in [0.9, 1.1], while
            // the int Range for the clip index excludes Length.
            audioSource.pitch = Random.Range(minPitch, maxPitch);

            audioSource.PlayOneShot(chosenSound);
        }
    }
}
