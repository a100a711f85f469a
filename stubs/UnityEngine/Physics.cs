// Stand-in of the Unity engine, not the engine: box colliders, rigid bodies that keep their state,
// and overlap and ray queries. No physics is integrated.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public abstract Bounds bounds { get; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    // Its bounds are the box at the object's position, not turned with it.
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Scale is not applied either; Unity's bounds are the world-space box of the rotated,
        /// scaled collider.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position + transform.rotation * center, size);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        // A body of unit mass and inertia.
        public void AddTorque(Vector3 torque, ForceMode mode) =>
            angularVelocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? torque : torque * Time.fixedDeltaTime;
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        static Collider[] Colliders() => Engine.Live<Collider>().Where(c => c.enabled).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Colliders().Where(c =>
        {
            Bounds b = c.bounds;
            var closest = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
            return Vector3.Distance(closest, position) <= radius;
        }).ToArray();

        // The nearest enabled collider on the mask's layers that the ray enters within maxDistance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 ray = direction.normalized;
            foreach (var c in Colliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && Enter(c.bounds, origin, ray, out float distance, out Vector3 normal)
                    && distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = c, distance = distance, point = origin + ray * distance, normal = normal };
            return hitInfo.collider != null;
        }

        static bool Enter(Bounds box, Vector3 origin, Vector3 ray, out float enter, out Vector3 normal)
        {
            enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(ray[axis]) < 1e-8f)
                {
                    if (origin[axis] < box.min[axis] || origin[axis] > box.max[axis]) return false;
                    continue;
                }
                float near = (box.min[axis] - origin[axis]) / ray[axis], far = (box.max[axis] - origin[axis]) / ray[axis];
                if (near > far) { float swap = near; near = far; far = swap; }
                if (near > enter)
                {
                    enter = near;
                    normal = Vector3.zero;
                    normal[axis] = -Math.Sign(ray[axis]);
                }
                exit = Math.Min(exit, far);
            }
            return enter >= 0 && enter <= exit;
        }
    }
}
