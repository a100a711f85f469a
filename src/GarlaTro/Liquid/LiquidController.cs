using UnityEngine;

namespace GarlaTro.Liquid {
    /// <summary>
    /// Tilts a liquid surface bone with a damped spring driven by gravity and by the container's
    /// motion.
    /// </summary>
    public class LiquidController : MonoBehaviour
    {
        public float SloshAmount = 40.0f;                           // Amount the fluid will 'slosh' in any direction
        public float AngularSloshFactor = 1.0f;                     // Multiplier of the angular rates to the fluid to allow isolated dampening
        
        [Header("Liquid Surface Settings")]
        public Transform LiquidSurfaceBone;                         // Bone that will be controlled by script
        
        [Header("Axis Flips")]
        public bool FlipX;
        public bool FlipY;
        
        [Header("Axis Remapping")]
        public bool SwapXY;
        
        [Header("Physics Parameters")]
        public float SpringConstant = 100.0f;                       // Spring constant of the fluid - Imagine connecting a rope from the 'attachPoint' to the root of the parent object
        public float DampingFactor = 0.99f;                         // Acts as fluid viscosity
        public float VelocityMultiplier = 500.0f;                   // Speed of the spring
        public float SettleThreshold = 0.01f;                       // Once reached below the threshold, spring will stop

        [Header("Axis Locks")]
        [Range(0f, 1f)] public float ZAxisInfluence = 1.0f;

        private Vector3 sloshOffset;                                // Current fluid 'slosh' of the object
        private Vector3 sloshVelocity;                              // Current velocity of the fluid 'slosh'
        private Rigidbody rb;                                       // Rigidbody of the parent that the script will monitor
        private Quaternion lastRotation;                            // Last rotation of the parent rigidbody - needed to calculate angular velocity
        
        void Start()
        {
            // Init vars to zero and aquire rigidbody
            sloshOffset = Vector3.zero;
            sloshVelocity = Vector3.zero;
            // Taken from the parent chain, so the bottle's rigidbody drives the liquid; with none,
            // Update never runs.
            rb = GetComponentInParent<Rigidbody>();

            if (rb != null)
            {
                lastRotation = rb.rotation;
            }
        }

        // Main update loop
        void Update()
        {
            if (rb == null || LiquidSurfaceBone == null) return;

            // Calculate 'Gravity' direction in local space
            Vector3 gravityLocal = transform.InverseTransformDirection(Physics.gravity).normalized;
            // Swap X and Y since the gravity direction drives the tilt of the fluid geometry around the other axis
            Vector3 gravityInfluence = new Vector3(gravityLocal.y, gravityLocal.x, gravityLocal.z) * SloshAmount;

            // Calculate change in rotation since last update to get angular velocity in world space
            Quaternion deltaRotation = Quaternion.Inverse(lastRotation) * rb.rotation;
            // eulerAngles are 0..360, so a small negative turn reads near 360; DeltaAngle below
            // maps it to -180..180, so 359 becomes -1, before the turn is divided by the frame time.
            Vector3 angularVelocityWorld = deltaRotation.eulerAngles;
            angularVelocityWorld = new Vector3(Mathf.DeltaAngle(0, angularVelocityWorld.x), Mathf.DeltaAngle(0, angularVelocityWorld.y), Mathf.DeltaAngle(0, angularVelocityWorld.z)) / Time.deltaTime;

            // Calculate angular velocity in local space
            Vector3 angularContainerVelocity = transform.InverseTransformDirection(angularVelocityWorld) * AngularSloshFactor;

            // Calculate the linear velocity in local space
            Vector3 linearContainerVelocity = transform.InverseTransformDirection(rb.velocity) * VelocityMultiplier;
            // Reads the rigidbody's own angular velocity in addition to the rotation delta above,
            // so turning is counted through both.
            Vector3 angularVelocity = transform.InverseTransformDirection(rb.angularVelocity) * AngularSloshFactor * VelocityMultiplier;

            // Total container velocity
            Vector3 containerVelocityInfluence = linearContainerVelocity + angularVelocity + angularContainerVelocity;

            // Dampen Z-axis influence if desired
            if (ZAxisInfluence < 1.0f)
            {
                gravityInfluence.z *= ZAxisInfluence;
                containerVelocityInfluence.z *= ZAxisInfluence;
            }

            // Calculate the total forces acting as a torque on our 'fluid' mesh - not to scale b/c we aren't simulating a fluid
            Vector3 springForce = -SpringConstant * (sloshOffset - gravityInfluence);
            Vector3 dampingForce = -DampingFactor * sloshVelocity;
            Vector3 totalForce = springForce + dampingForce + containerVelocityInfluence;

            // Update velocity and position
            sloshVelocity += totalForce * Time.deltaTime;
            // Velocity is updated before position, so the new velocity moves the offset in the
            // same frame.
            sloshOffset += sloshVelocity * Time.deltaTime;

            // Enforce Z-axis fixation
            if (ZAxisInfluence <= Mathf.Epsilon)
            {
                sloshOffset.z = 0f;
                sloshVelocity.z = 0f;
            }

            // Settle if close enough
            if (sloshVelocity.magnitude < SettleThreshold) sloshVelocity = Vector3.zero;
            // Below SettleThreshold offset and velocity snap to zero so the surface stops
            // twitching at rest.
            if (sloshOffset.magnitude < SettleThreshold) sloshOffset = Vector3.zero;

            // 'Saturate' the tilt so the fluid will never look AS weird as it does in video games
            sloshOffset = Vector3.ClampMagnitude(sloshOffset, SloshAmount);
            // Cache the sloshOffset to allow for editor axis manipulation in Play mode
            Vector3 editorSloshOffset = sloshOffset;

            // Lastly, apply nessesary inversions
            float temp;
            if (SwapXY)
            {
                temp = editorSloshOffset.x;
                editorSloshOffset.x = editorSloshOffset.y;
                editorSloshOffset.y = temp;
            }
            
            if (FlipX) editorSloshOffset.x = -editorSloshOffset.x;
            if (FlipY) editorSloshOffset.y = -editorSloshOffset.y;
            
            // All axes are negated last, after the swap and flips.
            Vector3 axisCorrectedOffset = new Vector3(-editorSloshOffset.x, -editorSloshOffset.y, -editorSloshOffset.z);
            
            // Rotate the fluid bone / surface accordingly
            LiquidSurfaceBone.localRotation = Quaternion.Euler(axisCorrectedOffset);
            
            // And update
            lastRotation = rb.rotation;
        }
    }
}
