using System.Collections.Generic;
using FistVR;
using UnityEngine;
using Xunit;

// The stand-in's scene and clock are shared, so the tests run one at a time, each on an empty scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
    protected const float Dt = 0.02f;

    protected SceneTest()
    {
        Engine.Reset();
    }
}

// Keeps the damage an object takes.
public class DamageRecorder : MonoBehaviour, IFVRDamageable
{
    public readonly List<Damage> Taken = new List<Damage>();
    public void Damage(Damage d) => Taken.Add(d);
}
