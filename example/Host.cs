/*
 * Builds the pieces of the test scene: a player body whose two hands are registered in GM, a
 * fire-blast prefab, and bottles whose IgniteMod fields all point at parts on the bottle's own
 * GameObject. Hand reads the body back from GM.CurrentPlayerBody, so PlayerBody must run before
 * it. FireBlastPrefab must run before Bottle, because each bottle's MolotovMod keeps the prefab to
 * clone when it breaks while lit. Sounds and Wick only read state back for Program: the clips that
 * were played, and the point a hand must reach to light the wick.
 */
using FistVR;
using GarlaTro.Ignite;
using GarlaTro.Molotov;
using UnityEngine;
using UnityEngine.AI;

// The host's part: the player's hands, the bottle and the fire-blast prefab, built from the mod's
// classes as the game's scene would hold them.
public static class Host
{
    /// <summary>
    /// This is a layer index, not a mask. FireBlastPrefab turns it into the mask 1 &lt;&lt; 8 =
    /// 256, and Program puts its wall on this layer.
    /// </summary>
    public const int BlockersLayer = 8;

    public static AudioClip Clip(string name) => new AudioClip(name, 1f);

    public static FVRPlayerBody PlayerBody()
    {
        var body = new GameObject("Player").AddComponent<FVRPlayerBody>();
        body.LeftHand = new GameObject("LeftHand").AddComponent<FVRViveHand>().transform;
        body.RightHand = new GameObject("RightHand").AddComponent<FVRViveHand>().transform;
        // Both hands rest at (0, 1.5, -1), away from every wick. Program moves the right hand onto
        // a wick and then back to this same point.
        body.LeftHand.position = body.RightHand.position = new Vector3(0, 1.5f, -1);
        // Hand looks the hands up through this static field, so it throws a null reference if no
        // body has been set.
        GM.CurrentPlayerBody = body;
        return body;
    }

    public static FVRViveHand Hand(bool left) =>
        (left ? GM.CurrentPlayerBody.LeftHand : GM.CurrentPlayerBody.RightHand).GetComponent<FVRViveHand>();

    // The fire left where a lit bottle breaks; kept out of the scene until the bottle clones it.
    public static GameObject FireBlastPrefab()
    {
        GameObject root = Engine.Prefab(new GameObject("FireBlast"));
        // The mask has only bit 8 set, so only objects on BlockersLayer, such as Program's wall,
        // count as blockers for the blast.
        root.AddComponent<IgniteBlast>().Mask_Blockers = 1 << BlockersLayer;
        var obstacle = root.AddComponent<NavMeshObstacle>();
        // The obstacle starts switched off and is handed to NavMeshObstacleController. Program
        // reads its enabled state 1 s and 3 s after the blast.
        obstacle.enabled = false;
        root.AddComponent<NavMeshObstacleController>().navMeshObstacle = obstacle;

        var flames = new GameObject("Flames");
        flames.transform.parent = root.transform;
        var particles = flames.AddComponent<ParticleSystem>();
        var main = particles.main;
        // This is one burst that does not repeat: emission lasts 3 s and each particle lives 1 s.
        main.loop = false;
        main.duration = 3f;
        main.startLifetime = 1f;
        flames.AddComponent<ParticleThermalDmg>();
        flames.AddComponent<StopDisableWhenDone>().Ps = particles;

        var glow = new GameObject("Glow");
        glow.transform.parent = root.transform;
        var light = glow.AddComponent<Light>();
        glow.AddComponent<FireLightFlicker>().Light = light;
        var fade = glow.AddComponent<ExplosionLightFade>();
        fade.Light = light;
        fade.BaseIntensity = 4f;
        fade.Lifetime = 2f;
        // The curve falls in a straight line from 1 at time 0 to 0 at time 1.
        fade.IntensityOverLife = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        return root;
    }

    // A bottle: its fire state, its handling and sounds, its breaking, its body and its wick.
    public static IgniteMod Bottle(string name, Vector3 position, GameObject fireBlast)
    {
        var bottle = new GameObject(name);
        bottle.transform.position = position;
        // The wick is a 5 cm box 0.15 above the bottle's origin. For a bottle at (0, 1, 0), the
        // centre of its bounds, which Wick returns, is (0, 1.15, 0).
        var wick = bottle.AddComponent<BoxCollider>();
        wick.center = new Vector3(0, 0.15f, 0);
        wick.size = new Vector3(0.05f, 0.05f, 0.05f);
        var sound = bottle.AddComponent<AudioSource>();
        var molotov = bottle.AddComponent<MolotovMod>();
        molotov.FireBlastPrefab = fireBlast;

        // The sparks are a separate prefab, so lighting the wick yields a "Sparks(Clone)" object
        // that Program looks up by name.
        var sparks = Engine.Prefab(new GameObject("Sparks"));
        sparks.AddComponent<ParticleSystem>();
        var spawnPoint = new GameObject("WickTip").transform;
        spawnPoint.parent = bottle.transform;
        // This places the particle spawn point on the wick's centre.
        spawnPoint.localPosition = wick.center;

        var mod = bottle.AddComponent<IgniteMod>();
        mod.ignitionZone = wick;
        mod.rb = bottle.AddComponent<Rigidbody>();
        mod.ignitable = bottle.AddComponent<FVRIgnitable>();
        mod.molotovmod = molotov;
        mod.ignitionParticleEffect = sparks;
        mod.ignitionParticleSpawnPoint = spawnPoint;
        // All five roles share one AudioSource, so Sounds lists every clip the bottle played in a
        // single ordered list.
        mod.snapAudioSource = mod.ignitionAudioSource = mod.cookingAudioSource = mod.fastThrowAudioSource = mod.sloshAudioSource = sound;
        mod.snapFingerSounds = new[] { Clip("snap") };
        mod.ignitionSounds = new[] { Clip("ignite") };
        mod.cookingClips = new[] { Clip("cooking") };
        mod.fastThrowClips = new[] { Clip("fast-throw") };
        mod.sloshSounds = new[] { Clip("slosh") };
        return mod;
    }

    // The names of the clips that the bottle's sound source has played, in order.
    public static string Sounds(IgniteMod bottle) =>
        string.Join(", ", bottle.GetComponent<AudioSource>().played.ConvertAll(c => c.name));

    public static Vector3 Wick(IgniteMod bottle) => bottle.ignitionZone.bounds.center;
}
