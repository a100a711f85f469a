/*
 * When particles from a system hit an object, each collision event deals 0.1 thermal damage to the
 * first damageable component on that object and on each of its descendants.
 */
using System.Collections.Generic;
using FistVR;
using UnityEngine;
namespace GarlaTro.Molotov
{
public class ParticleThermalDmg : MonoBehaviour
{
    public ParticleSystem ParticleSystemToUse;
    private List<ParticleCollisionEvent> collisionEvents;

    private void Start()
    {
        if (ParticleSystemToUse == null)
        {
            ParticleSystemToUse = GetComponent<ParticleSystem>();
        }
        collisionEvents = new List<ParticleCollisionEvent>(16);
    }

    private void OnParticleCollision(GameObject other)
    {
        // GetCollisionEvents refills the reused list and returns the event count, so three events
        // in one call damage the whole hierarchy three times, 0.3 thermal per damageable.
        int numCollisions = ParticleSystemToUse.GetCollisionEvents(other, collisionEvents);
        for (int i = 0; i < numCollisions; i++)
        {
            // Recursively apply thermal damage to the object and all its children
            ApplyThermalDamageRecursively(other, 0.1f);
        }
    }

    /// <summary>
    /// Depth-first: an object is damaged before its children, and inactive children are visited
    /// too.
    /// </summary>
    private void ApplyThermalDamageRecursively(GameObject obj, float thermalDamage)
    {
        IFVRDamageable damageable = obj.GetComponent<IFVRDamageable>();
        if (damageable != null)
        {
            Damage damage = new Damage();
            damage.Dam_Thermal = thermalDamage;
            damageable.Damage(damage);
        }

        // Recursively process child objects
        foreach (Transform child in obj.transform)
        {
            ApplyThermalDamageRecursively(child.gameObject, thermalDamage);
        }
    }
}
}
