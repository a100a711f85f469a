using UnityEngine;

/// <summary>
/// Swings a lace about this object's pivot by rotating the transform; the position is never moved,
/// only the rotation.
/// </summary>
public class GunStockLace : MonoBehaviour
{
    public float length = 0.5f;           // Length of the lace
    public float gravity = 9.81f;         // Gravity magnitude
    public float damping = 0.05f;         // Air resistance (0-1)
    public LayerMask collisionMask;       // For container limits
    public float maxDeviationAngle = 45f; // Optional: clamp total swing (degrees)
    public bool showGizmos = false;       // Toggle for debug lines in Scene view

    private Vector3 pendulumDirection;
    private Vector3 angularVelocity;      // Rotation velocity per physics update
    private Quaternion baseRotation;
    private Vector3 restDirection;
    private Vector3 previousPosition;
    
    void Start()
    {
        // The rest pose is taken once at Start, so restDirection stays fixed in world space even
        // if the parent later turns.
        baseRotation = transform.rotation;
        restDirection = baseRotation * -Vector3.up;
        pendulumDirection = restDirection;
        previousPosition = transform.position;
    }
    
    void FixedUpdate()
    {
        // Dividing this per-step displacement by dt below turns it into a velocity before the 10x
        // gain.
        Vector3 stepDisplacement = transform.position - previousPosition;
        previousPosition = transform.position;
        
        float dt = Time.fixedDeltaTime;

        // Gravity torque approximation
        Vector3 torqueGravity = Vector3.Cross(pendulumDirection.normalized, Vector3.down) * gravity / length;

        // Add centrifugal/environmental torque
        Vector3 torqueAcceleration = stepDisplacement * 10f / dt;

        // Gravity pulls the lace back toward straight down; the scale is gravity / length, so a
        // shorter lace swings faster.
        angularVelocity += (torqueGravity + torqueAcceleration) * dt;

        // Damping for realism
        angularVelocity *= Mathf.Clamp01(1f - damping * dt);

        // Apply rotation without rotating the point
        Quaternion stepRotation = Quaternion.Euler(angularVelocity * dt * Mathf.Rad2Deg);
        // Only the direction changes; its length stays 1 because a rotation keeps magnitude.
        pendulumDirection = stepRotation * pendulumDirection;
        
        // Check container boundaries (must be done before clamping after gravity)
        HandleCollisionLimits();

        // Clamp to max angle from rest
        ClampToMaxAngle();

        // Apply final rotation WITHOUT changing the pivot position
        transform.rotation = Quaternion.FromToRotation(restDirection, pendulumDirection) * baseRotation;
    }

    /// <summary>
    /// Runs before ClampToMaxAngle, so the max-angle limit has the final say on direction.
    /// </summary>
    void HandleCollisionLimits()
    {
        // Cast from pivot in the swing direction
        if (Physics.Raycast(transform.position, pendulumDirection, out RaycastHit hit, length, collisionMask))
        {
            // Surface normal
            Vector3 n = hit.normal;

            // Project direction onto the plane
            Vector3 projected = Vector3.ProjectOnPlane(pendulumDirection, n).normalized;

            // Snap to surface
            float angleToSurface = Vector3.Angle(pendulumDirection, projected);
            // RotateTowards by the full angle between the two lands exactly on the projected
            // direction, flattening the lace against the surface.
            pendulumDirection = Vector3.RotateTowards(pendulumDirection, projected, angleToSurface * Mathf.Deg2Rad, 0f);

            // Kill perpendicular velocity
            angularVelocity = Vector3.ProjectOnPlane(angularVelocity, n);
        }
    }

    void ClampToMaxAngle()
    {
        float angleFromRest = Vector3.Angle(restDirection, pendulumDirection);
        if (angleFromRest > maxDeviationAngle)
        {
            // Rotating from restDirection toward the current direction by the limit leaves the
            // lace exactly on the cone edge; with 45 degrees a 60 degree swing becomes 45.
            pendulumDirection = Vector3.RotateTowards(restDirection, pendulumDirection, maxDeviationAngle * Mathf.Deg2Rad, 0f);
            // Halving rather than zeroing keeps some swing so the lace bounces off the limit
            // instead of sticking.
            angularVelocity *= 0.5f; // half velocity when clamping
        }
    } 

    void OnDrawGizmos()
    {
        if (!showGizmos) return;

        // Draw lace vector
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, transform.position + pendulumDirection * length);
        
        // Draw end point marker
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position + pendulumDirection * length, 0.02f);
    }
}
