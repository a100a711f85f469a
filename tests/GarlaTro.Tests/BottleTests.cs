/*
 * Drives a Molotov bottle with IgniteMod through a scene of a player body, two hands and a
 * fire-blast prefab, checking each way it is lit (a trigger press at the wick, heat damage,
 * particle hits), the order of its sounds, the fast-throw swish, the spawn lock in a quickbelt
 * slot and breaking. Tests advance time with Engine.Step and Engine.Run, compare Host.Sounds with
 * a comma-separated list of sound names and find spawned effects by their (Clone) names.
 */
using FistVR;
using GarlaTro.Ignite;
using UnityEngine;
using Xunit;

public class BottleTests : SceneTest
{
    readonly FVRViveHand left, right;
    readonly GameObject fireBlast;
    readonly IgniteMod bottle;

    /// <summary>
    /// xUnit builds a new instance for each test, so this setup, ending in one Dt step, runs before
    /// every test.
    /// </summary>
    public BottleTests()
    {
        Host.PlayerBody();
        left = Host.Hand(true);
        right = Host.Hand(false);
        fireBlast = Host.FireBlastPrefab();
        bottle = Host.Bottle("Molotov", new Vector3(1, 0, 2), fireBlast);
        Engine.Step(Dt);
    }

    /// <summary>
    /// The trigger is held for exactly one stepped frame and then released, so each call is a
    /// single press.
    /// </summary>
    void Press(FVRViveHand hand)
    {
        hand.Input.TriggerDown = true;
        Engine.Step(Dt);
        hand.Input.TriggerDown = false;
    }

    bool Lit => bottle.ignitable.IsOnFire();

    /// <summary>
    /// An empty hand at the wick only snaps and puts Sparks(Clone) at the spawn point; one Dt past
    /// ignitionDelay the bottle burns, with cooking ahead of ignite.
    /// </summary>
    [Fact]
    public void AnEmptyHandAtTheWickLightsTheBottleAfterTheDelay()
    {
        right.transform.position = Host.Wick(bottle);
        Press(right);
        Assert.Equal("snap", Host.Sounds(bottle));
        Assert.Equal(bottle.ignitionParticleSpawnPoint.position, GameObject.Find("Sparks(Clone)").transform.position);
        Assert.False(Lit);

        Engine.Run(bottle.ignitionDelay + Dt);
        Assert.True(Lit);
        Assert.Equal("snap, cooking, ignite", Host.Sounds(bottle));
    }

    /// <summary>
    /// Three presses must do nothing: a hand holding an object, an empty hand exactly
    /// HandIgnitionThreshold from the wick along x, so that distance already counts as too far, and
    /// a hand at a bottle already lit by heat.
    /// </summary>
    [Fact]
    public void AFullHandAFarHandOrALitBottleLightsNothing()
    {
        right.transform.position = Host.Wick(bottle);
        right.CurrentInteractable = new GameObject("Gun").AddComponent<FVRPhysicalObject>();
        Press(right);
        right.CurrentInteractable = null;
        right.transform.position = Host.Wick(bottle) + new Vector3(bottle.HandIgnitionThreshold, 0, 0);
        Press(right);
        Engine.Run(1f);
        Assert.False(Lit);
        Assert.Equal("", Host.Sounds(bottle));

        bottle.Damage(new Damage { Dam_Thermal = 31f });
        Engine.Step(Dt);
        right.transform.position = Host.Wick(bottle);
        Press(right);
        Assert.DoesNotContain("snap", Host.Sounds(bottle));
    }

    /// <summary>
    /// With no spawn point the sparks fall back to the bottle's own position.
    /// </summary>
    [Fact]
    public void WithoutASpawnPointTheIgnitionEffectAppearsAtTheBottle()
    {
        bottle.ignitionParticleSpawnPoint = null;
        left.transform.position = Host.Wick(bottle);
        Press(left);
        Assert.Equal(bottle.transform.position, GameObject.Find("Sparks(Clone)").transform.position);
    }

    /// <summary>
    /// Heat plays ignite at once; cooking is still missing 0.1 s before cookingSoundDelay and then
    /// appears, once, within two more seconds.
    /// </summary>
    [Fact]
    public void FireOnTheWickPlaysOneIgnitionSoundThenCookingAfterTheDelay()
    {
        bottle.Damage(new Damage { Dam_Thermal = 31f });
        Engine.Step(Dt);
        Assert.Equal("ignite", Host.Sounds(bottle));
        Engine.Run(bottle.cookingSoundDelay - 0.1f);
        Assert.Equal("ignite", Host.Sounds(bottle));
        Engine.Run(2f);
        Assert.Equal("ignite, cooking", Host.Sounds(bottle));
    }

    /// <summary>
    /// A press followed by heat inside the ignition delay: either route alone gives ignite and
    /// cooking, yet each is expected once, the heat's ignite ahead of cooking.
    /// </summary>
    [Fact]
    public void CookingStartedByHandDuringTheDelayIsNotPlayedAgain()
    {
        right.transform.position = Host.Wick(bottle);
        Press(right);
        bottle.Damage(new Damage { Dam_Thermal = 31f });
        Engine.Run(2f);
        Assert.Equal("snap, ignite, cooking", Host.Sounds(bottle));
    }

    /// <summary>
    /// 30 thermal leaves it unlit and 30.5 lights it, so the limit is strictly above 30. A kinetic
    /// hit at BreakThreshold given to the bottle breaks it, and bottle == null holds through the
    /// operator that treats destroyed objects as null.
    /// </summary>
    [Fact]
    public void HeatAbove30LightsTheBottleAndEveryDamageReachesMolotovMod()
    {
        bottle.Damage(new Damage { Dam_Thermal = 30f });
        Assert.False(Lit);
        bottle.Damage(new Damage { Dam_Thermal = 30.5f });
        Assert.True(Lit);
        bottle.Damage(new Damage { Dam_TotalKinetic = bottle.molotovmod.BreakThreshold });
        Assert.True(bottle == null);
    }

    [Fact]
    public void ParticlesHittingTheBottleLightIt()
    {
        new GameObject("Embers").AddComponent<ParticleSystem>().Collide(bottle.gameObject);
        Assert.True(Lit);
    }

    /// <summary>
    /// Taking the bottle plays slosh; after release, a speed one above fastThrowVelocityThreshold
    /// within releaseWindow adds exactly one fast-throw.
    /// </summary>
    [Fact]
    public void TakingItSloshesAndAFastThrowOfALitBottleSwishesOnce()
    {
        bottle.Damage(new Damage { Dam_Thermal = 31f });
        Engine.Step(Dt);
        left.CurrentInteractable = bottle.molotovmod;
        Engine.Step(Dt);
        Assert.Equal("ignite, slosh", Host.Sounds(bottle));

        left.CurrentInteractable = null;
        bottle.rb.velocity = new Vector3(0, 0, bottle.fastThrowVelocityThreshold + 1f);
        Engine.Run(bottle.releaseWindow);
        Assert.Equal("ignite, slosh, fast-throw", Host.Sounds(bottle));
    }

    /// <summary>
    /// Three cases without a swish: an unlit bottle thrown at 20, a lit one below the threshold for
    /// releaseWindow plus one Dt, and the same one sped to 20 only after that window.
    /// </summary>
    [Fact]
    public void NoSwishForAnUnlitBottleASlowThrowOrSpeedAfterTheWindow()
    {
        left.CurrentInteractable = bottle.molotovmod;
        Engine.Step(Dt);
        left.CurrentInteractable = null;
        bottle.rb.velocity = new Vector3(0, 0, 20f);
        Engine.Run(bottle.releaseWindow);

        bottle.Damage(new Damage { Dam_Thermal = 31f });
        right.CurrentInteractable = bottle.molotovmod;
        Engine.Step(Dt);
        right.CurrentInteractable = null;
        bottle.rb.velocity = new Vector3(0, 0, bottle.fastThrowVelocityThreshold - 1f);
        Engine.Run(bottle.releaseWindow + Dt);
        bottle.rb.velocity = new Vector3(0, 0, 20f);
        Engine.Run(0.2f);
        Assert.DoesNotContain("fast-throw", Host.Sounds(bottle));
    }

    /// <summary>
    /// A slot alone changes nothing; adding m_isSpawnLock turns off the ignitable, the ignition
    /// zone and the label, so heat, particles and a 500 kinetic hit neither light nor break it, and
    /// leaving the slot restores all three.
    /// </summary>
    [Fact]
    public void SpawnLockedInAQuickbeltSlotItCannotBeLitUntilItLeaves()
    {
        var label = new GameObject("Label");
        label.transform.parent = bottle.transform;
        bottle.childObjectToDisable = label;
        bottle.molotovmod.QuickbeltSlot = new GameObject("Slot").AddComponent<FVRQuickBeltSlot>();
        Engine.Step(Dt);
        Assert.True(bottle.ignitable.enabled && label.activeSelf);

        bottle.molotovmod.m_isSpawnLock = true;
        Engine.Step(Dt);
        Assert.False(bottle.ignitable.enabled || bottle.ignitionZone.enabled || label.activeSelf);
        bottle.Damage(new Damage { Dam_Thermal = 31f, Dam_TotalKinetic = 500f });
        new GameObject("Embers").AddComponent<ParticleSystem>().Collide(bottle.gameObject);
        Assert.False(Lit);
        Assert.True(bottle != null);

        bottle.molotovmod.QuickbeltSlot = null;
        Engine.Step(Dt);
        Assert.True(bottle.ignitable.enabled && bottle.ignitionZone.enabled && label.activeSelf);
        bottle.Damage(new Damage { Dam_Thermal = 31f });
        Assert.True(Lit);
    }

    /// <summary>
    /// One below BreakThreshold leaves it whole; two hits at the threshold break it, and the
    /// FireBlast(Clone) sits where the bottle stood, at (1, 0, 2).
    /// </summary>
    [Fact]
    public void AHeavyHitBreaksALitBottleOnceIntoItsFireBlast()
    {
        bottle.Damage(new Damage { Dam_Thermal = 31f });
        var molotov = bottle.molotovmod;
        molotov.Damage(new Damage { Dam_TotalKinetic = molotov.BreakThreshold - 1f });
        Assert.True(bottle != null);

        molotov.Damage(new Damage { Dam_TotalKinetic = molotov.BreakThreshold });
        molotov.Damage(new Damage { Dam_TotalKinetic = molotov.BreakThreshold });
        Assert.True(bottle == null);
        GameObject blast = GameObject.Find("FireBlast(Clone)");
        Assert.Equal(new Vector3(1, 0, 2), blast.transform.position);
        // Once the found blast is destroyed none is left, so the second hit spawned no other.
        Object.Destroy(blast);
        Assert.Null(GameObject.Find("FireBlast(Clone)"));
    }

    [Fact]
    public void AnUnlitBottleBreaksWithoutFire()
    {
        bottle.Damage(new Damage { Dam_TotalKinetic = 500f });
        Assert.True(bottle == null);
        Assert.Null(GameObject.Find("FireBlast(Clone)"));
    }
}
