/*
 * Checks the molotov's fire effects in the shared scene. A spawned fire blast must ignite and heat
 * what is within reach with a clear line to it, and its particle collisions must heat a struck
 * object and its children. A nav mesh obstacle controller must switch its disabled obstacle on
 * only after a delay, and must leave it off when its object is disabled and re-enabled during the
 * wait. Each test builds its objects with Host helpers, then advances time with Engine.Step or
 * Engine.Run before asserting.
 */
using System.Linq;
using FistVR;
using GarlaTro.Molotov;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class FireTests : SceneTest
{
    [Fact]
    public void TheBlastLightsAndHeatsWhatIsInRangeButNotBehindAWall()
    {
        Host.PlayerBody();
        GameObject prefab = Host.FireBlastPrefab();
        var near = Host.Bottle("Near", new Vector3(3, 0, 0), prefab);
        var hidden = Host.Bottle("Hidden", new Vector3(-3, 0, 0), prefab);
        var far = Host.Bottle("Far", new Vector3(0, 0, 9), prefab);
        // The wall at x = -1.5 sits between the origin and the hidden bottle at x = -3, on the
        // blockers layer, so only that bottle is shielded.
        var wall = new GameObject("Wall") { layer = Host.BlockersLayer };
        wall.transform.position = new Vector3(-1.5f, 0, 0);
        wall.AddComponent<BoxCollider>().size = new Vector3(0.2f, 3, 3);
        var crate = new GameObject("Crate");
        crate.AddComponent<Rigidbody>();
        var crateFire = crate.AddComponent<FVRIgnitable>();
        // The crate's only collider is on its child lid, 2 units from the blast, so the ignitable
        // on the parent crate must be found through that child.
        var lid = new GameObject("Lid");
        lid.transform.parent = crate.transform;
        lid.transform.position = new Vector3(0, 0, 2);
        lid.AddComponent<BoxCollider>();
        var target = new GameObject("Target");
        target.transform.position = new Vector3(0, 0, -2);
        target.AddComponent<BoxCollider>();
        var taken = target.AddComponent<DamageRecorder>().Taken;
        // One step runs before the blast exists and one after, so the assertions see only the
        // blast's first step.
        Engine.Step(Dt);

        Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        Engine.Step(Dt);
        Assert.True(near.ignitable.IsOnFire());
        Assert.True(crateFire.IsOnFire());
        Assert.False(hidden.ignitable.IsOnFire());
        Assert.False(far.ignitable.IsOnFire());
        // The target at distance 2 takes exactly one hit of 31 thermal, environment class, not one
        // per step or per collider.
        Damage heat = Assert.Single(taken);
        Assert.Equal(31f, heat.Dam_Thermal);
        Assert.Equal(Damage.DamageClass.Environment, heat.Class);
    }

    [Fact]
    public void EachParticleCollisionHeatsEveryDamageableOnTheObjectAndItsChildren()
    {
        // Spawned 20 units away, well past the 9 units the first test shows to be out of reach, so
        // only the explicit collisions below heat the target.
        GameObject blast = Object.Instantiate(Host.FireBlastPrefab(), new Vector3(0, 0, 20), Quaternion.identity);
        Engine.Step(Dt);
        var target = new GameObject("Target").AddComponent<DamageRecorder>();
        var inner = new GameObject("Inner");
        inner.transform.parent = target.transform;
        var innerTaken = inner.AddComponent<DamageRecorder>().Taken;

        // Three collisions give three 0.1 thermal hits on the struck object and three more on its
        // child, so the damage is not split between them.
        blast.GetComponentsInChildren<ParticleSystem>()[0].Collide(target.gameObject, 3);
        Assert.Equal(new[] { 0.1f, 0.1f, 0.1f }, target.Taken.Select(d => d.Dam_Thermal));
        Assert.Equal(new[] { 0.1f, 0.1f, 0.1f }, innerTaken.Select(d => d.Dam_Thermal));
    }

    /// <summary>
    /// Builds a controller wired to a disabled obstacle, so the tests can watch when the controller
    /// turns it on.
    /// </summary>
    static NavMeshObstacle Obstacle(GameObject owner)
    {
        var obstacle = owner.AddComponent<NavMeshObstacle>();
        obstacle.enabled = false;
        owner.AddComponent<NavMeshObstacleController>().navMeshObstacle = obstacle;
        return obstacle;
    }

    [Fact]
    public void TheObstacleTurnsOnBetweenTheMinimumAndMaximumDelay()
    {
        var obstacle = Obstacle(new GameObject("Fire"));
        // The obstacle is still off at 1.45 s and on by 2.55 s, so the delay falls within that
        // window.
        Engine.Run(1.45f);
        Assert.False(obstacle.enabled);
        Engine.Run(1.1f);
        Assert.True(obstacle.enabled);
    }

    [Fact]
    public void TheObstacleStaysOffWhenTheObjectIsDisabledFirst()
    {
        var fire = new GameObject("Fire");
        var obstacle = Obstacle(fire);
        new GameObject("Empty").AddComponent<NavMeshObstacleController>();
        Engine.Step(Dt);
        // The fire is disabled after one step, then re-enabled for 3 s, longer than the 2.55 s
        // that was enough in the previous test, yet the obstacle stays off.
        fire.SetActive(false);
        Engine.Run(3f);
        fire.SetActive(true);
        Engine.Run(3f);
        Assert.False(obstacle.enabled);
    }
}
