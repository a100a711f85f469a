/*
 * Runs one scripted session against the stub engine. It sets up a player, a blast prefab, three
 * bottles and a wall, then lights one bottle by pressing the trigger at its wick. That bottle is
 * then taken, thrown and broken by kinetic damage, and the session watches the blast over seven
 * seconds. Each phase sets hand or bottle fields directly, advances time with Engine.Step or
 * Engine.Run, and prints what changed.
 */
using System;
using FistVR;
using GarlaTro.Ignite;
using UnityEngine;
using UnityEngine.AI;

// The start: the host's part for one bottle, lit by hand, thrown and broken, and its fire.
public static class Program
{
    public static void Main() => Run();

    public static void Run()
    {
        // Reset comes first, so a repeated Run starts from an empty scene with the clock at zero.
        Engine.Reset();
        Host.PlayerBody();
        FVRViveHand left = Host.Hand(true), right = Host.Hand(false);
        GameObject fireBlast = Host.FireBlastPrefab();
        IgniteMod bottle = Host.Bottle("Molotov", new Vector3(0, 1, 0), fireBlast);
        // The other two bottles sit 3 m on either side of the origin, where the first bottle will
        // break. Only the one at x = -3 has the wall, at x = -1.5, between it and the blast.
        IgniteMod near = Host.Bottle("Molotov in range", new Vector3(3, 0, 0), fireBlast);
        IgniteMod hidden = Host.Bottle("Molotov behind a wall", new Vector3(-3, 0, 0), fireBlast);
        // Layer 8 puts the wall inside the blast's blocker mask. Its box is 0.2 thick along x and
        // 3 by 3 across y and z.
        var wall = new GameObject("Wall") { layer = Host.BlockersLayer };
        wall.transform.position = new Vector3(-1.5f, 0, 0);
        wall.AddComponent<BoxCollider>().size = new Vector3(0.2f, 3, 3);
        // One frame with no input lets the new behaviours start before any hand acts.
        Engine.Step(0.02f);

        right.transform.position = Host.Wick(bottle);
        // The trigger is held for exactly one frame with the hand on the wick. The hand is then
        // released and moved back.
        right.Input.TriggerDown = true;
        Engine.Step(0.02f);
        right.Input.TriggerDown = false;
        right.transform.position = new Vector3(0, 1.5f, -1);
        Console.WriteLine($"Right hand presses the trigger at the wick: sounds [{Host.Sounds(bottle)}], sparks spawned: {GameObject.Find("Sparks(Clone)") != null}, on fire: {bottle.ignitable.IsOnFire()}");
        // Running 0.1 s past ignitionDelay makes sure the delayed ignition has landed before the
        // state is printed.
        Engine.Run(bottle.ignitionDelay + 0.1f);
        Console.WriteLine($"After {bottle.ignitionDelay} s: on fire: {bottle.ignitable.IsOnFire()}, sounds [{Host.Sounds(bottle)}]");

        // Taking the bottle is simulated by setting the hand's CurrentInteractable to the
        // MolotovMod, which is an FVRPhysicalObject.
        left.CurrentInteractable = bottle.molotovmod;
        Engine.Step(0.02f);
        Console.WriteLine($"Left hand takes it: sounds [{Host.Sounds(bottle)}]");
        left.CurrentInteractable = null;
        // The throw velocity is set by hand. Its speed is √(2² + 12²) ≈ 12.2 m/s before the engine
        // steps.
        bottle.rb.velocity = new Vector3(0, 2, 12);
        Engine.Run(0.1f);
        Console.WriteLine($"Left hand throws it at {bottle.rb.velocity.magnitude:F1} m/s: sounds [{Host.Sounds(bottle)}]");

        // The bottle is moved straight to the origin rather than flown there.
        Vector3 brokeAt = bottle.transform.position = new Vector3(0, 0, 0);
        // 500 kinetic damage exceeds the default BreakThreshold of 100. The bottle is lit, so the
        // break leaves a fire blast at (0, 0, 0) and destroys the bottle.
        bottle.Damage(new Damage { Dam_TotalKinetic = 500f });
        // The blast is found by the name that Engine.Instantiate gives a clone.
        GameObject blast = GameObject.Find("FireBlast(Clone)");
        Console.WriteLine($"It hits the ground at {brokeAt}: bottle gone: {bottle == null}, fire blast at {blast?.transform.position}");

        Engine.Step(0.02f);
        var light = blast.GetComponentsInChildren<Light>()[0];
        var flames = blast.GetComponentsInChildren<ParticleSystem>()[0];
        Console.WriteLine($"The blast: bottle in range on fire: {near.ignitable.IsOnFire()}, sounds [{Host.Sounds(near)}]; bottle behind the wall on fire: {hidden.ignitable.IsOnFire()}");
        Engine.Run(1f);
        Console.WriteLine($"After 1 s: light {light.intensity:F2}, flames {flames.particleCount} particles, nav-mesh obstacle on: {blast.GetComponent<NavMeshObstacle>().enabled}");
        Engine.Run(2f);
        Console.WriteLine($"After 3 s: light on: {light.enabled}, nav-mesh obstacle on: {blast.GetComponent<NavMeshObstacle>().enabled}");
        // The total now reaches 7 s, past the 3 s of emission plus the 1 s life of the last
        // particles.
        Engine.Run(4f);
        Console.WriteLine($"After 7 s: flames alive: {flames.IsAlive()}, fire blast parked: {!blast.activeSelf}");
    }
}
