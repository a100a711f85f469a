using System.Collections;
using FistVR;
using UnityEngine;

// An ignitable object that can be lit by hand or by fire, with one ignition effect
// and sounds for lighting, burning, picking up and throwing.

namespace GarlaTro.Ignite {
    /// <summary>
    /// Drives hand lighting, sounds and spawn-lock suppression for the bottle; fire state itself
    /// lives in the FVRIgnitable.
    /// </summary>
    public class IgniteMod : MonoBehaviour, IFVRDamageable
    {
        public Collider ignitionZone;
        public float HandIgnitionThreshold = 0.1f; 
        public float ignitionDelay = 0.5f;
        
        public Rigidbody rb;
        public FVRIgnitable ignitable;

        public GameObject ignitionParticleEffect; // Ignition particle effect (like smoke)
        public Transform ignitionParticleSpawnPoint; // Point where the effect will be instantiated
    
    public AudioSource snapAudioSource;                // AudioSource for the snap sound
    public AudioClip[] snapFingerSounds;               // Array of snap finger sounds to be played on ignition
    
    public AudioSource ignitionAudioSource;          // AudioSource to play ignition lighter wick sound
    public AudioClip[] ignitionSounds;                // Sounds to play when ignited

        public AudioSource cookingAudioSource;            // AudioSource for constant buring
        public AudioClip[] cookingClips;                   // Sounds to play when the fire gains its wings

        public AudioSource fastThrowAudioSource;            // AudioSource to play fast throwing sounds
        public AudioClip[] fastThrowClips;                  // Array of sounds when thrown with velocity
        public float fastThrowVelocityThreshold = 10f;      // Velocity threshold for playing fast throw sound
        public float cookingSoundDelay = 1f;                // Delay after wick ignition before playing cooking sound
        public float releaseWindow = 0.5f;                  // Time window in which to check for fast throw after release

        public AudioSource sloshAudioSource;                // AudioSource to play slosh sounds
        public AudioClip[] sloshSounds;                     // Array of slosh sounds when picked up

    // Player Hands
        private FVRViveHand leftHand;
        private FVRViveHand rightHand;

        FVRPhysicalObject physicalObject;
    // Molotov Object
        public GarlaTro.Molotov.MolotovMod molotovmod;

        public GameObject childObjectToDisable;             // Child object hidden while spawn-locked in the quickbelt

    // Boolean checks
        private bool hasPlayedFastThrowSound = false;       // Flag to prevent multiple fast throw sounds
        private bool hasPlayedSloshSound = false;           // Flag to track if the slosh sound has been played
        private bool hasPlayedCookingSound = false;         // Flag to track if cooking sound is played
        private bool isWickLit = false;                     // Flag to check if wick ignition has already happened
        private bool shouldCheckVelocity = false;           // Flag to check velocity after release
        private float timeSinceRelease = 0f;                // Time since the object was released

        private FVRViveHand currentHandHolding = null;      // Track the current holding hand

        // Tracking the last played index for non-repeating random sound
        private int lastSloshSoundIndex = -1;           // Track the last played slosh sound
        private int lastPlayedIndex = -1;               // Track the last played ignitionSounds

        private bool isInQuickbelt = false;
        private bool isSpawnLocked = false;
        private bool forceNotIgnitable = false;
        void Start()
        {
            // Any missing reference leaves physicalObject null, and Update then does nothing for
            // the life of the object.
            if (rb == null || ignitable == null || molotovmod == null) return;

            leftHand = GM.CurrentPlayerBody.LeftHand.GetComponent<FVRViveHand>();
            rightHand = GM.CurrentPlayerBody.RightHand.GetComponent<FVRViveHand>();

            if (leftHand == null || rightHand == null) return;

            // Cache component once
            physicalObject = GetComponent<FVRPhysicalObject>();
            if (physicalObject == null) return;

            // Start igniting
            ignitable.enabled = true;
        }

        void Update()
        {
            if (physicalObject == null) return;

            CheckQuickbeltAndSpawnLockState(); // Check if the object is in the quickbelt and spawn-locked
            
            // Update runs every frame, so these calls keep enabling or disabling each frame; the
            // helpers check the current state first.
            if (isInQuickbelt && isSpawnLocked) {
                forceNotIgnitable = true;
                DisableIgnition();
                // Disable child object
                if (childObjectToDisable != null) {
                    childObjectToDisable.SetActive(false);
                }
            } else {
                forceNotIgnitable = false;
                EnableIgnition();
                if (childObjectToDisable != null) {
                    childObjectToDisable.SetActive(true);
                }
            }

            // Order matters: held state is read first so CheckFastThrowSound sees a release on the
            // same frame it is detected.
            CheckIfHeld();              // Check if the Molotov is being held

            CheckFastThrowSound();       // Check for fast throw sound after release

            CheckHandIgnition();         // Check if the player's hand is near the ignition zone

            CheckWickIgnition();         // Handle the wick-specific ignition check
        }

        private void CheckQuickbeltAndSpawnLockState()
        {
            // Check if the object is in a quickbelt slot
            if (physicalObject.QuickbeltSlot != null)
            {
                isInQuickbelt = true;
                // A spawn-locked item in the quickbelt only acts as a copy source, so it is kept
                // from igniting and its child is hidden.
                isSpawnLocked = physicalObject.m_isSpawnLock;
            }
            else
            {
                isInQuickbelt = false;
                isSpawnLocked = false;
            }
        }

        private void CheckWickIgnition()
        {
            // Ensure that wick ignition is prioritized
            if (ignitable != null && ignitable.IsOnFire() && !isWickLit)
            {
                isWickLit = true; // Mark wick ignition
                PlayIgnitionSound(); // Play the ignition sound
                StartCoroutine(PlayCookingSoundWithDelay()); // Start cooking sound logic
            }
        }

        IEnumerator PlayCookingSoundWithDelay()
        {
            // Checked again after the wait, so a cooking sound started by hand ignition during
            // the delay is not played a second time.
            if (!hasPlayedCookingSound && cookingAudioSource != null && cookingClips.Length > 0)
            {
                yield return new WaitForSeconds(cookingSoundDelay); // Wait for the specified delay
                if (hasPlayedCookingSound) yield break;
                cookingAudioSource.clip = cookingClips[UnityEngine.Random.Range(0, cookingClips.Length)];
                cookingAudioSource.Play();
                hasPlayedCookingSound = true; // Now the sound has been played after wick ignition
            }
        }

        private void CheckHandIgnition()
        {
            // Check if the object is in a quickbelt slot and if it's spawn-locked
            if (isInQuickbelt && isSpawnLocked)
            {
                return;
            }

            // Trigger is ignored once the wick is lit, so only the first lighting starts the snap
            // and delay.
            if (!isWickLit && IsHandNearIgnitionZone())  // Prioritize wick ignition
            {
                if (!ignitable.IsIgniteable()) return;
                // TriggerDown is one frame, so each press starts at most one coroutine; a second
                // press during the delay starts another.
                if (leftHand.Input.TriggerDown && IsHandEligibleForIgnition(leftHand))
                {
                    StartCoroutine(HandleIgnitionWithDelay());
                }
                else if (rightHand.Input.TriggerDown && IsHandEligibleForIgnition(rightHand))
                {       
                    StartCoroutine(HandleIgnitionWithDelay());
                }
            }
        }

        private bool IsHandEligibleForIgnition(FVRViveHand hand)
        {
            // The hand must be empty and within HandIgnitionThreshold, 0.1 units by default, of
            // the zone's centre.
            return hand.CurrentInteractable == null && Vector3.Distance(ignitionZone.bounds.center, hand.transform.position) < HandIgnitionThreshold;
        }

        private void CheckFastThrowSound()
        {
            if (shouldCheckVelocity && !HasPickedUp() && isWickLit)
            {
                // Increment timeSinceRelease to track how long the object has been released
                timeSinceRelease += Time.deltaTime;

                // Check if we're within the release window and if the Molotov Mod is moving at a fast speed
                if (timeSinceRelease <= releaseWindow)
                {
                    // Only the first velocity spike inside the window counts;
                    // hasPlayedFastThrowSound is reset only on a new pickup.
                    if (rb.velocity.magnitude > fastThrowVelocityThreshold && !hasPlayedFastThrowSound)
                    {
                        // Play the fast throw sound only once after release
                        PlayFastThrowSound();
                        hasPlayedFastThrowSound = true; // Set flag to true after playing the sound
                    }
                }

                // Once the release window expires, stop checking for fast throw
                if (timeSinceRelease > releaseWindow)
                {
                    shouldCheckVelocity = false; // Stop checking for fast throw
                }
            }
        }
        
        // Play snap sound (for starting ignition)
        private void PlaySnapSound()
        {
            if (snapAudioSource != null && snapFingerSounds.Length > 0)
            {
                int randomIndex = GetNonRepeatingRandomIndex(snapFingerSounds.Length); // Use non-repeating random index
                snapAudioSource.PlayOneShot(snapFingerSounds[randomIndex]);
            }
        }

        // Play the ignition sound for wick ignition
        private void PlayIgnitionSound()
        {
            // Play ignition sound if it has never played before
            if (ignitionAudioSource != null && ignitionSounds.Length > 0)
            {
                int randomIndex = GetNonRepeatingRandomIndex(ignitionSounds.Length);
                ignitionAudioSource.PlayOneShot(ignitionSounds[randomIndex]);
            }
        }

        // Play fast throwing swish sound
        private void PlayFastThrowSound()
        {
            if (fastThrowClips.Length > 0 && fastThrowAudioSource != null)
            {
                int randomIndex = GetNonRepeatingRandomIndex(fastThrowClips.Length); // Use non-repeating random index
                fastThrowAudioSource.PlayOneShot(fastThrowClips[randomIndex]);
            }
        }

        // Utility function to get a non-repeating random index
        private int GetNonRepeatingRandomIndex(int length)
        {
            // With one sound a loop excluding the last index could never end, so 0 is returned at
            // once.
            if (length <= 1) return 0; // If there's only one sound, return 0

            int randomIndex;
            // lastPlayedIndex is shared by snap, ignition, throw and slosh sounds, so each avoids
            // repeating whichever index any of them last used.
            do
            {
                randomIndex = UnityEngine.Random.Range(0, length);
            } while (randomIndex == lastPlayedIndex); // Ensure the new index is not the same as the last played one

            lastPlayedIndex = randomIndex; // Update the last played index
            return randomIndex;
        }

        // Disabling ignition
        private void DisableIgnition()
        {
            // Disable the ignition if it is currently active
            if (ignitable != null && ignitable.IsIgniteable())
            {
                // Disable the ignitable
                ignitable.enabled = false;
            }

            if (ignitionZone != null && ignitionZone.enabled)
            {
                ignitionZone.enabled = false;
            }
        }

        // Enabling ignition
        private void EnableIgnition()
        {
            // Only enable ignition if it's not already enabled
            if (ignitable != null && !ignitable.enabled)
            {
                // Enable the ignitable
                ignitable.enabled = true;
            }

            if (ignitionZone != null && !ignitionZone.enabled)
            {
                ignitionZone.enabled = true;
            }
        }

        private IEnumerator HandleIgnitionWithDelay()
        {
            // Ignitability is checked on the press frame and again after the wait, as the bottle
            // may have been lit or spawn-locked during the delay.
            if (ignitable.IsIgniteable())
            {
                PlaySnapSound(); // Play the snap sound

                // Spawn particle effect
                if (ignitionParticleEffect != null && ignitionParticleSpawnPoint != null)
                {
                    Instantiate(ignitionParticleEffect, ignitionParticleSpawnPoint.position, ignitionParticleSpawnPoint.rotation);
                }
                else if (ignitionParticleEffect != null)  // Fall back to instantiating at the object's position if no spawn point is assigned
                {
                    Instantiate(ignitionParticleEffect, transform.position, transform.rotation);
                }

                // Delay before ignition
                yield return new WaitForSeconds(ignitionDelay);
                if (!ignitable.IsIgniteable()) yield break;

                // Ignite hand effect
                FXM.Ignite(ignitable, 0.1f);

                // Play the cooking sound if it hasn't been played yet
                if (!hasPlayedCookingSound && cookingAudioSource != null && cookingClips.Length > 0)
                {
                    cookingAudioSource.clip = cookingClips[UnityEngine.Random.Range(0, cookingClips.Length)];
                    cookingAudioSource.Play();
                    hasPlayedCookingSound = true; // Mark as played
                }
            }
        }

        private bool IsHandNearIgnitionZone()
        {
            // Check distance of both hands from the ignition zone
            float leftHandDistance = Vector3.Distance(ignitionZone.bounds.center, leftHand.transform.position);
            float rightHandDistance = Vector3.Distance(ignitionZone.bounds.center, rightHand.transform.position);

            // Return true if either hand is close enough to the ignition zone
            return leftHandDistance < HandIgnitionThreshold || rightHandDistance < HandIgnitionThreshold;
        }

        // Check if Molotov Mod is picked up by either hand
        private bool HasPickedUp()
        {
            return IsHoldingMolotovMod(leftHand, rightHand);
        }

        private bool IsHoldingMolotovMod(FVRViveHand leftHand, FVRViveHand rightHand)
        {
            // Compares against molotovmod, not this object, so the held object must be that
            // component.
            bool leftHandHolding = leftHand != null && leftHand.CurrentInteractable == molotovmod;
            bool rightHandHolding = rightHand != null && rightHand.CurrentInteractable == molotovmod;

            return leftHandHolding || rightHandHolding;
        }
        
        // Check if the object is currently held
        private void CheckIfHeld()
        {
            bool isHeld = HasPickedUp();
            FVRViveHand handHolding = GetCurrentHandHolding();

            // If the Molotov Mod is picked up, and it's a different hand than before
            if (isHeld && currentHandHolding != handHolding)
            {
                PlaySloshSound(); // Play slosh sound when picked up
                hasPlayedSloshSound = true; // Mark slosh sound as played
                currentHandHolding = handHolding;
                
                // Reset flags for fast throw check
                hasPlayedFastThrowSound = false; // Allow the fast throw sound to play again after being picked up
                shouldCheckVelocity = false; // Stop checking for fast throw until the object is released
                timeSinceRelease = 0f; // Reset timestamp
            }            
            // If the object has been released (not held anymore), and slosh sound has already been played, check fast throw
            else if (!isHeld && hasPlayedSloshSound)
            {
                shouldCheckVelocity = true; // Start checking for fast throw after release
                timeSinceRelease = 0f; // Reset time since release to start tracking
                hasPlayedSloshSound = false; // Reset slosh sound flag for future pickups
                currentHandHolding = null; // Reset hand holding tracking
            }
        }

        // Helper method to get the current hand holding the Molotov Mod
        private FVRViveHand GetCurrentHandHolding()
        {
            if (leftHand.CurrentInteractable != null && leftHand.CurrentInteractable == molotovmod) {
                return leftHand;
            } else if (rightHand.CurrentInteractable != null && rightHand.CurrentInteractable == molotovmod) {
                return rightHand;
            }
            return null;
        }
        
        // Play slosh sounds when the player picks up the object
        private void PlaySloshSound()
        {
            if (sloshAudioSource != null && sloshSounds.Length > 0)
            {
                int randomIndex = GetNonRepeatingRandomIndex(sloshSounds.Length);
                sloshAudioSource.PlayOneShot(sloshSounds[randomIndex]);
            }
        }
        
        // Damage handling for explosive molotov
        public void Damage(Damage d)
        {
            // Check if the object is in a quickbelt slot and if it's spawn-locked
            if (isInQuickbelt && isSpawnLocked) return;
            
            // Check if the Molotov Mod is damaged at a high enough temperature to ignite (falling into fire, etc.)
            if (d.Dam_Thermal > 30f)
            {
                FXM.Ignite(ignitable, 1f);
            }

            // Relay the damage to the MolotovMod
            if (molotovmod != null)
            {
                molotovmod.Damage(d);
            }
        }

        // Handle particle collision to ignite the Molotov Mod (ground sparks, other objects on fire, etc.)
        private void OnParticleCollision(GameObject other)
        {
            // Check if the object is in a quickbelt slot and if it's spawn-locked
            if (isInQuickbelt && isSpawnLocked)
            {
                return;
            }

            // Forwarded to the FVRIgnitable so particles hitting this collider can light it.
            ignitable.OnParticleCollision(other);
        }

    }
}
