/*
 * Tests the mod's effect components one at a time on bare objects: the explosion light fade and
 * fire light flicker, StopDisableWhenDone parking finished effect roots, the edit clock, the
 * ribbon trail, SpawnDurationRuntime, PlayOnEnable, the random sound players, the spawn spin and
 * the delayed rename. Each test builds what it needs, advances time with Engine.Step or Engine.Run
 * and reads back intensities, active flags, played clips or names. The Effect helper supplies the
 * short one-shot particle system that the parking tests share.
 */
using System;
using System.IO;
using System.Linq;
using GarlaTro.RandomSound;
using UnityEngine;
using Xunit;

public class EffectTests : SceneTest
{
    /// <summary>
    /// Before the 0.2 s Delay the light is 0; at 0.7 s it is 1, BaseIntensity 2 times the curve's
    /// 0.5 at time 0.5; by 1.3 s light and fade are both off, and re-enabling the fade replays the
    /// same course.
    /// </summary>
    [Fact]
    public void TheExplosionLightWaitsFadesTurnsOffAndReplays()
    {
        var glow = new GameObject("Glow");
        var light = glow.AddComponent<Light>();
        var fade = glow.AddComponent<ExplosionLightFade>();
        fade.Delay = 0.2f;
        fade.BaseIntensity = 2f;
        fade.IntensityOverLife = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        Engine.Run(0.1f);
        Assert.Equal(0f, light.intensity);
        Engine.Run(0.6f);
        Assert.Equal(1f, light.intensity, 3);
        Engine.Run(0.6f);
        Assert.False(light.enabled || fade.enabled);

        fade.enabled = true;
        Engine.Run(0.7f);
        Assert.True(light.enabled);
        Assert.Equal(1f, light.intensity, 3);
    }

    /// <summary>
    /// Over 50 steps of 0.1 s the intensity stays between FlickerMin and FlickerMax and takes more
    /// than ten distinct values, so it really varies; with Lifetime 0 a set value of 7 is left
    /// alone.
    /// </summary>
    [Fact]
    public void TheExplosionLightFlickersWithinItsRangeAndAZeroLifetimeDoesNothing()
    {
        var glow = new GameObject("Glow");
        var light = glow.AddComponent<Light>();
        var fade = glow.AddComponent<ExplosionLightFade>();
        fade.Lifetime = 100f;
        fade.FlickerMin = 0.5f;
        fade.FlickerMax = 1.5f;
        var seen = Enumerable.Range(0, 50).Select(i => { Engine.Step(0.1f); return light.intensity; }).ToArray();
        Assert.All(seen, i => Assert.InRange(i, 0.5f, 1.5f));
        Assert.True(seen.Distinct().Count() > 10);

        fade.Lifetime = 0f;
        light.intensity = 7f;
        Engine.Run(1f);
        Assert.Equal(7f, light.intensity);
    }

    /// <summary>
    /// At the default flicker limits the light holds BaseIntensity 2; FlickerMin 0.5 widens it to
    /// the expected 1 to 2, that is 2 × 0.5 up to 2.
    /// </summary>
    [Fact]
    public void TheFireLightIsSteadyAtTheDefaultsAndFlickersWhenSetApart()
    {
        var glow = new GameObject("Glow");
        var light = glow.AddComponent<Light>();
        var flicker = glow.AddComponent<FireLightFlicker>();
        flicker.BaseIntensity = 2f;
        Engine.Run(0.5f);
        Assert.Equal(2f, light.intensity);

        flicker.FlickerMin = 0.5f;
        var seen = Enumerable.Range(0, 50).Select(i => { Engine.Step(0.1f); return light.intensity; }).ToArray();
        Assert.All(seen, i => Assert.InRange(i, 1f, 2f));
        Assert.True(seen.Distinct().Count() > 10);
    }

    /// <summary>
    /// A non-looping 1 s system with 0.5 s particles, so in this scene it stops emitting at 1 s and
    /// its last particle dies about 0.5 s later.
    /// </summary>
    static ParticleSystem Effect(GameObject root)
    {
        var effect = new GameObject("Effect");
        if (root != null) effect.transform.parent = root.transform;
        var particles = effect.AddComponent<ParticleSystem>();
        var main = particles.main;
        main.loop = false;
        main.duration = 1f;
        main.startLifetime = 0.5f;
        effect.AddComponent<StopDisableWhenDone>();
        return particles;
    }

    /// <summary>
    /// The crackle lasts until about 4 s, so at 5 s the particles are long dead while the root is
    /// still active; by 6.5 s it is parked. Creating the effect also leaves the camera rendering
    /// depth.
    /// </summary>
    [Fact]
    public void AFinishedEffectParksItsRootOnceEverythingUnderItIsDone()
    {
        var camera = new GameObject("Camera").AddComponent<Camera>();
        var root = new GameObject("Root");
        var particles = Effect(root);
        Assert.True(particles.isEmitting);
        Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);
        var crackle = root.AddComponent<AudioSource>();
        crackle.clip = new AudioClip("crackle", 4f);
        crackle.Play();

        Engine.Run(5f);
        Assert.False(particles.IsAlive());
        Assert.True(root.activeSelf);
        Engine.Run(1.5f);
        Assert.False(root.activeSelf);
    }

    /// <summary>
    /// With no root the stopper stops the particles and disables itself within 2 s.
    /// </summary>
    [Fact]
    public void AnEffectWithoutARootStopsAndTurnsItselfOff()
    {
        var particles = Effect(null);
        var stopper = particles.GetComponent<StopDisableWhenDone>();
        Engine.Run(2f);
        Assert.False(particles.IsAlive() || stopper.enabled);
    }

    /// <summary>
    /// Nine roots parked at once exceed eight, so the oldest, roots[0], is destroyed. Reactivating
    /// roots[1] and keeping it busy with a 100 s clip makes it a reused root; parking late then
    /// leaves roots 2 to 8 plus late, eight again, so neither roots[1] nor roots[2] goes.
    /// </summary>
    [Fact]
    public void AtMostEightRootsStayParkedAndAReusedRootIsNotEvicted()
    {
        var roots = Enumerable.Range(0, 9).Select(i => new GameObject("Root " + i)).ToArray();
        foreach (var root in roots) Effect(root);
        Engine.Run(4f);
        Assert.True(roots[0] == null);
        Assert.All(roots.Skip(1), r => Assert.False(r.activeSelf));

        roots[1].SetActive(true);
        var busy = roots[1].AddComponent<AudioSource>();
        busy.clip = new AudioClip("long", 100f);
        busy.Play();
        var late = new GameObject("Late");
        Effect(late);
        Engine.Run(4f);
        Assert.False(late.activeSelf);
        Assert.True(roots[1] != null && roots[2] != null);
    }

    /// <summary>
    /// In play mode Now and Dt follow Time. Out of it, Advance takes absolute times: 2 ms after
    /// 1000 is no new frame and Now stays 1000; 1000.05 is a frame with Dt 0.05; the 0.95 s jump to
    /// 1001 yields Dt 0.1, so long gaps are capped there.
    /// </summary>
    [Fact]
    public void TheEditClockFollowsTheEngineInPlayAndIsSteppedByHandOtherwise()
    {
        Engine.Step(0.5f);
        Assert.Equal(Time.time, CryEditClock.Now);
        Assert.Equal(0.5f, CryEditClock.Dt);

        Application.isPlaying = false;
        CryEditClock.Advance(1000.0);
        int frame = CryEditClock.Frame;
        CryEditClock.Advance(1000.002);
        Assert.Equal(frame, CryEditClock.Frame);
        Assert.Equal(1000f, CryEditClock.Now);
        CryEditClock.Advance(1000.05);
        Assert.Equal(frame + 1, CryEditClock.Frame);
        Assert.Equal(0.05f, CryEditClock.Dt, 4);
        CryEditClock.Advance(1001.0);
        Assert.Equal(0.1f, CryEditClock.Dt);
    }

    /// <summary>
    /// Moving 0.01 a frame for 150 frames keeps the ribbon busy until Lifetime after its last move
    /// (busy at Lifetime − 0.1, idle at + 0.1); the root, whose particles ended long before, parks
    /// only after that, within 2.5 s.
    /// </summary>
    [Fact]
    public void AMovingRibbonKeepsItsRootFromParkingUntilItsTrailFades()
    {
        var root = new GameObject("Root");
        Effect(root);
        var ribbon = new GameObject("Ribbon").AddComponent<CryRibbon>();
        ribbon.transform.parent = root.transform;
        for (int i = 0; i < 150; i++)
        {
            ribbon.transform.position = new Vector3(i * 0.01f, 0, 0);
            Engine.Step(Dt);
        }
        Assert.True(ribbon.IsBusy);
        Engine.Run(ribbon.Lifetime - 0.1f);
        Assert.True(ribbon.IsBusy);
        Engine.Run(0.2f);
        Assert.False(ribbon.IsBusy);
        Assert.True(root.activeSelf);
        Engine.Run(2.5f);
        Assert.False(root.activeSelf);
    }

    /// <summary>
    /// Emission starts disabled with the system playing; the component is added while the object is
    /// inactive, so Delay and Duration are set before the activation that turns emission on.
    /// </summary>
    [Fact]
    public void SpawnDurationStopsEmittingAfterDelayAndDurationFromTheLatestEnable()
    {
        var effect = new GameObject("Effect");
        var particles = effect.AddComponent<ParticleSystem>();
        var emission = particles.emission;
        emission.enabled = false;
        particles.Play();
        effect.SetActive(false);
        var spawn = effect.AddComponent<SpawnDurationRuntime>();
        spawn.Delay = 0.5f;
        spawn.Duration = 1f;
        effect.SetActive(true);
        Assert.True(particles.emission.enabled);

        Engine.Run(1f);
        // Re-enabling restarts the timing: emission is expected to run until 0.5 + 1 = 1.5 s after
        // it, still on at 1.4 and off at 1.6, while particles already emitted live on.
        spawn.enabled = false;
        spawn.enabled = true;
        Engine.Run(1.4f);
        Assert.True(particles.isEmitting);
        Engine.Run(0.2f);
        Assert.False(particles.isEmitting);
        Assert.True(particles.IsAlive());
    }

    /// <summary>
    /// With Delay and Duration left at their defaults the system is still emitting after 10 s.
    /// </summary>
    [Fact]
    public void ANonPositiveDurationNeverStopsEmitting()
    {
        var particles = new GameObject("Effect").AddComponent<ParticleSystem>();
        particles.Play();
        particles.gameObject.AddComponent<SpawnDurationRuntime>();
        Engine.Run(10f);
        Assert.True(particles.isEmitting);
    }

    /// <summary>
    /// Adding it plays the system at once; with Application.isPlaying false, re-enabling does not
    /// play the stopped system.
    /// </summary>
    [Fact]
    public void PlayOnEnablePlaysInPlayModeOnly()
    {
        var particles = new GameObject("Effect").AddComponent<ParticleSystem>();
        var player = particles.gameObject.AddComponent<PlayOnEnable>();
        Assert.True(particles.isEmitting);

        particles.Stop();
        Application.isPlaying = false;
        player.enabled = false;
        player.enabled = true;
        Assert.False(particles.isEmitting);
    }

    /// <summary>
    /// One frame after start the spawner has added an AudioSource that played exactly one of its
    /// clips, fully 3D, at volume 0.5, without play-on-awake and at a pitch in range; a spawner
    /// with no clips adds no source.
    /// </summary>
    [Fact]
    public void ASpawnSoundIsOneRandomClipFromAFully3DSource()
    {
        AudioClip[] clips = { new AudioClip("a", 1f), new AudioClip("b", 1f) };
        var spawn = new GameObject("Spawn").AddComponent<PlayRandomSoundOnSpawn>();
        spawn.spawnSounds = clips;
        spawn.volume = 0.5f;
        var silent = new GameObject("Silent").AddComponent<PlayRandomSoundOnSpawn>();
        silent.spawnSounds = new AudioClip[0];
        Engine.Step(Dt);

        var source = spawn.GetComponent<AudioSource>();
        Assert.Contains(Assert.Single(source.played), clips);
        Assert.Equal((1f, 0.5f, false), (source.spatialBlend, source.volume, source.playOnAwake));
        Assert.InRange(source.pitch, spawn.minPitch, spawn.maxPitch);
        Assert.Null(silent.GetComponent<AudioSource>());
    }

    /// <summary>
    /// One clip plays at start; Zip pairs each played clip with the next, so no clip follows itself
    /// over 30 further calls with three clips.
    /// </summary>
    [Fact]
    public void RandomSoundPlaysAtStartAndNeverRepeatsTheLastClip()
    {
        var source = new GameObject("Speaker").AddComponent<AudioSource>();
        var sound = source.gameObject.AddComponent<RandomSound>();
        sound.soundClips = new[] { new AudioClip("a", 1f), new AudioClip("b", 1f), new AudioClip("c", 1f) };
        Engine.Step(Dt);
        Assert.Single(source.played);

        for (int i = 0; i < 30; i++) sound.PlayRandomSound();
        Assert.All(source.played.Zip(source.played.Skip(1)), pair => Assert.NotSame(pair.First, pair.Second));
    }

    [Fact]
    public void RandomSoundWithoutASourceLogsAnErrorAndWithoutClipsAWarning()
    {
        // Debug in this scene writes to Console.Error, so it is captured here and restored in
        // finally even if a step throws.
        var log = new StringWriter();
        TextWriter console = Console.Error;
        Console.SetError(log);
        try
        {
            new GameObject("Mute").AddComponent<RandomSound>();
            new GameObject("Speaker").AddComponent<AudioSource>().gameObject.AddComponent<RandomSound>().soundClips = new AudioClip[0];
            Engine.Step(Dt);
        }
        finally
        {
            Console.SetError(console);
        }
        Assert.Contains("Error: No AudioSource found", log.ToString());
        Assert.Contains("Warning: No sound clips assigned.", log.ToString());
    }

    /// <summary>
    /// The axis (0, 3, 4) has length 5, so normalized it is (0, 0.6, 0.8), and spinForce 2 gives
    /// the expected (0, 1.2, 1.6). A forward vector with y 0 that differs from forward shows a pure
    /// random yaw; without a Rigidbody the object is not turned.
    /// </summary>
    [Fact]
    public void ASpawnSpinsAboutTheNormalizedAxisAfterARandomYaw()
    {
        var spin = new GameObject("Briquette").AddComponent<RandomSpinOnSpawn>();
        var body = spin.gameObject.AddComponent<Rigidbody>();
        spin.torqueAxis = new Vector3(0, 3, 4);
        spin.spinForce = 2f;
        var still = new GameObject("No body").AddComponent<RandomSpinOnSpawn>();
        Engine.Step(Dt);

        Assert.Equal(new Vector3(0, 1.2f, 1.6f), body.angularVelocity);
        Assert.Equal(0f, (spin.transform.rotation * Vector3.forward).y, 5);
        Assert.NotEqual(Vector3.forward, spin.transform.rotation * Vector3.forward);
        Assert.Equal(Vector3.forward, still.transform.rotation * Vector3.forward);
    }

    /// <summary>
    /// At 2.9 s nothing is renamed; by 3.1 s the object and its collider child, though inactive,
    /// are CharcoalBriquette(Clone), while the child with no collider keeps its name.
    /// </summary>
    [Fact]
    public void ThreeSecondsAfterSpawnTheObjectAndItsCollidersAreRenamed()
    {
        var briquette = new GameObject("Briquette");
        briquette.AddComponent<HuntDollarSR>();
        var coal = new GameObject("Coal");
        coal.transform.parent = briquette.transform;
        coal.AddComponent<BoxCollider>();
        coal.SetActive(false);
        var decal = new GameObject("Decal");
        decal.transform.parent = briquette.transform;
        Engine.Run(2.9f);
        Assert.Equal("Briquette", briquette.name);

        Engine.Run(0.2f);
        Assert.Equal(new[] { "CharcoalBriquette(Clone)", "CharcoalBriquette(Clone)", "Decal" }, new[] { briquette.name, coal.name, decal.name });
    }
}
