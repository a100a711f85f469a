// Stand-in of the game's types (namespace FistVR), not the game: only the members that the mod
// calls. The fire state lives in FVRIgnitable; the hands and the player body are set by the host.
using UnityEngine;

namespace FistVR
{
    public interface IFVRDamageable
    {
        void Damage(Damage d);
    }

    public class Damage
    {
        public enum DamageClass { None, Environment }

        public float Dam_TotalKinetic;
        public float Dam_Thermal;
        public DamageClass Class;
    }

    public class FVRIgnitable : MonoBehaviour
    {
        bool onFire;

        public bool IsOnFire() => onFire;
        public bool IsIgniteable() => enabled && !onFire;
        public void OnParticleCollision(GameObject other) => FXM.Ignite(this, 1f);
        internal void Light() => onFire = true;
    }

    public static class FXM
    {
        public static void Ignite(FVRIgnitable ignitable, float amount)
        {
            if (ignitable != null && ignitable.IsIgniteable()) ignitable.Light();
        }
    }

    public class FVRPlayerBody : MonoBehaviour
    {
        public Transform LeftHand;
        public Transform RightHand;
    }

    public static class GM
    {
        public static FVRPlayerBody CurrentPlayerBody;
    }

    public class HandInput
    {
        public bool TriggerDown;
    }

    public class FVRViveHand : MonoBehaviour
    {
        public HandInput Input = new HandInput();
        public FVRInteractiveObject CurrentInteractable;
    }

    public class FVRInteractiveObject : MonoBehaviour { }

    public class FVRPhysicalObject : FVRInteractiveObject
    {
        public FVRQuickBeltSlot QuickbeltSlot;
        public bool m_isSpawnLock;
    }

    public class FVRQuickBeltSlot : MonoBehaviour { }
}
