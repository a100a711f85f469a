using UnityEngine;
namespace GarlaTro.RandomSound
{
    public class RandomSound : MonoBehaviour
    {
        public AudioSource audioSource; // Assign in Inspector or will auto-find
        public AudioClip[] soundClips;  // Assign sounds in Inspector
        private int lastPlayedIndex = -1;

        void Start()
        {
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
                // Without a source the first sound is skipped, and later calls to PlayRandomSound
                // will throw.
                if (audioSource == null)
                {
                    UnityEngine.Debug.LogError("No AudioSource found! Please assign one in the Inspector.");
                    return;
                }
            }
            PlayRandomSound();
        }

        /// <summary>
        /// Plays a random sound from the array without playing the same sound twice in a row.
        /// </summary>
        public void PlayRandomSound()
        {
            // Throws if soundClips is null.
            if (soundClips.Length == 0)
            {
                UnityEngine.Debug.LogWarning("No sound clips assigned.");
                return;
            }

            int randomIndex;
            // Rerolls only while it repeats the last index and more than one clip exists; with a
            // single clip it repeats, without looping forever.
            do
            {
                randomIndex = UnityEngine.Random.Range(0, soundClips.Length);
            } while (randomIndex == lastPlayedIndex && soundClips.Length > 1);

            audioSource.clip = soundClips[randomIndex];
            audioSource.Play();
            lastPlayedIndex = randomIndex;
        }
    }
}
