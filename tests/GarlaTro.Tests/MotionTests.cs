/*
 * Checks the motion of the gun stock lace and of the liquid surface that LiquidController drives.
 * The lace must swing when its pivot moves, settle back, stay within its maximum angle and lie on
 * a surface in its collision mask. The surface bone must tilt with the container's movement and
 * rotation, settle at rest, and follow the swap, flip and Z influence settings. Helpers measure
 * swing and tilt as angles in degrees, and the last test runs the example program and reads its
 * console output.
 */
using System;
using System.IO;
using GarlaTro.Liquid;
using UnityEngine;
using Xunit;

public class MotionTests : SceneTest
{
    /// <summary>
    /// Degrees between the lace's local down and world down, which is 0 when it hangs straight.
    /// </summary>
    static float Swing(GunStockLace lace) => Vector3.Angle(lace.transform.rotation * Vector3.down, Vector3.down);

    [Fact]
    public void TheLaceSwingsWhenItsPivotMovesAndSettlesBackWithoutMoving()
    {
        var lace = new GameObject("Lace").AddComponent<GunStockLace>();
        lace.damping = 5f;
        // Half a second with a still pivot leaves the lace hanging straight.
        Engine.Run(0.5f);
        Assert.Equal(0f, Swing(lace), 3);

        // Five steps move the pivot 0.05 each, to x = 0.25, which must swing the lace over 5
        // degrees; the lace never changes that position itself, as the last assertion checks.
        for (int i = 1; i <= 5; i++)
        {
            lace.transform.position = new Vector3(0.05f * i, 0, 0);
            Engine.Step(Dt);
        }
        Assert.True(Swing(lace) > 5f);
        // Ten seconds with a still pivot and damping 5 must bring the swing back under 1 degree.
        Engine.Run(10f);
        Assert.True(Swing(lace) < 1f);
        Assert.Equal(new Vector3(0.25f, 0, 0), lace.transform.position);
    }

    [Fact]
    public void TheLaceNeverSwingsPastItsMaximumAngle()
    {
        var lace = new GameObject("Lace").AddComponent<GunStockLace>();
        Engine.Step(Dt);
        float widest = 0f;
        for (int i = 1; i <= 100; i++)
        {
            // The pivot jumps a full unit back and forth each step, so only the limit keeps the
            // swing from growing.
            lace.transform.position = new Vector3(i % 2, 0, 0);
            Engine.Step(Dt);
            widest = Math.Max(widest, Swing(lace));
        }
        // The widest swing must come within 1 degree of the limit and exceed it by no more than
        // 0.01.
        Assert.InRange(widest, lace.maxDeviationAngle - 1f, lace.maxDeviationAngle + 0.01f);
    }

    [Fact]
    public void ATiltedLaceLiesFlatOnASurfaceBelowIt()
    {
        var lace = new GameObject("Lace");
        lace.transform.rotation = Quaternion.Euler(0, 0, 30);
        var swing = lace.AddComponent<GunStockLace>();
        // A 90 degree limit lets the lace reach horizontal, so only the floor decides where it
        // stops.
        swing.maxDeviationAngle = 90f;
        swing.collisionMask = 1 << 3;
        var floor = new GameObject("Floor") { layer = 3 };
        floor.transform.position = new Vector3(0, -1, 0);
        // The box spans y = -1.7 to -0.3, so its top lies 0.3 below the pivot at the origin, on
        // layer 3, the one bit set in the mask.
        floor.AddComponent<BoxCollider>().size = new Vector3(4, 1.4f, 4);
        Engine.Step(Dt);
        // After a single step, the lace's down direction must have no vertical part, meaning it
        // lies flat.
        Assert.Equal(0f, (lace.transform.rotation * Vector3.down).y, 3);
    }

    // A bottle whose liquid's surface bone LiquidController drives.
    static (Rigidbody, Transform, LiquidController) Bottle(float x)
    {
        var body = new GameObject("Bottle").AddComponent<Rigidbody>();
        body.transform.position = new Vector3(x, 0, 0);
        var liquid = new GameObject("Liquid");
        liquid.transform.parent = body.transform;
        var surface = new GameObject("Surface").transform;
        surface.parent = liquid.transform;
        // The controller sits on the liquid child and drives the grandchild surface bone, so the
        // surface's local rotation is relative to the liquid.
        var controller = liquid.AddComponent<LiquidController>();
        controller.LiquidSurfaceBone = surface;
        return (body, surface, controller);
    }

    /// <summary>
    /// Degrees between the surface's local up and its up at the rest rotation.
    /// </summary>
    static float Tilt(Transform surface, Quaternion rest) => Vector3.Angle(surface.localRotation * Vector3.up, rest * Vector3.up);

    [Fact]
    public void TheSurfaceTiltsWithTheContainersMotionAndSettlesBackAtRest()
    {
        var (body, surface, _) = Bottle(0);
        // Thirty seconds in 0.05 s steps let the surface settle, and that rotation becomes the
        // reference.
        Engine.Run(30f, 0.05f);
        Quaternion rest = surface.localRotation;
        // An upward velocity of 0.5 is held for 0.2 s and then removed; it must tilt the surface
        // over 2 degrees, which must then come back within 0.1.
        body.velocity = new Vector3(0, 0.5f, 0);
        Engine.Run(0.2f, 0.05f);
        body.velocity = Vector3.zero;
        Assert.True(Tilt(surface, rest) > 2f);
        Engine.Run(30f, 0.05f);
        Assert.True(Tilt(surface, rest) < 0.1f);
    }

    [Fact]
    public void TurningEitherWayTiltsTheSurfaceAlike()
    {
        var (left, leftSurface, _) = Bottle(0);
        var (right, rightSurface, _) = Bottle(5);
        // Two bottles 5 apart settle first; then each turns 1 degree a step up to 5 degrees about
        // z, one positive and one negative.
        Engine.Run(30f, 0.03f);
        Quaternion rest = leftSurface.localRotation;
        for (int i = 1; i <= 5; i++)
        {
            left.rotation = Quaternion.Euler(0, 0, i);
            right.rotation = Quaternion.Euler(0, 0, -i);
            Engine.Step(0.03f);
        }
        // The mirrored turns must give the same tilt size to one decimal place.
        Assert.Equal(Tilt(leftSurface, rest), Tilt(rightSurface, rest), 1);
    }

    [Fact]
    public void AxisSettingsShapeTheTilt()
    {
        var plain = Bottle(0);
        var swapped = Bottle(2);
        swapped.Item3.SwapXY = true;
        var flipped = Bottle(4);
        flipped.Item3.FlipX = flipped.Item3.FlipY = true;
        var flat = Bottle(6);
        flat.Item3.ZAxisInfluence = 0f;
        // All four bottles get the same small velocity on every axis, so each setting's effect
        // shows against the plain bottle.
        foreach (var (body, _, _) in new[] { plain, swapped, flipped, flat }) body.velocity = new Vector3(0.004f, 0.01f, 0.05f);
        Engine.Run(0.3f, 0.05f);

        Vector3 tilt = Angles(plain.Item2);
        // SwapXY exchanges the x and y angles, and setting both flips negates them, with z
        // unchanged in each case.
        Assert.True((new Vector3(tilt.y, tilt.x, tilt.z) - Angles(swapped.Item2)).magnitude < 0.01f);
        Assert.True((new Vector3(-tilt.x, -tilt.y, tilt.z) - Angles(flipped.Item2)).magnitude < 0.01f);
        Assert.Equal(0f, Angles(flat.Item2).z, 3);
        // The plain tilt's z must be clearly nonzero, or the check that a ZAxisInfluence of 0
        // clears it would prove nothing.
        Assert.True(Math.Abs(tilt.z) > 0.1f);
    }

    /// <summary>
    /// Maps Euler angles from 0..360 to -180..180, so 350 becomes -10 and mirrored tilts compare by
    /// sign.
    /// </summary>
    static Vector3 Angles(Transform surface)
    {
        Vector3 e = surface.localRotation.eulerAngles;
        return new Vector3(Mathf.DeltaAngle(0, e.x), Mathf.DeltaAngle(0, e.y), Mathf.DeltaAngle(0, e.z));
    }

    [Fact]
    public void TheExampleLightsThrowsAndBreaksTheBottleIntoAFireThatSpreads()
    {
        var output = new StringWriter();
        // Console output is captured while the example runs and restored in finally even if Run
        // throws, so later tests print normally.
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { Program.Run(); }
        finally { Console.SetOut(console); }
        string printed = output.ToString();
        // Each expected line is matched as a substring, so the rest of the output may vary.
        Assert.Contains("After 0.5 s: on fire: True", printed);
        Assert.Contains("slosh, fast-throw]", printed);
        Assert.Contains("bottle gone: True, fire blast at (0.00, 0.00, 0.00)", printed);
        Assert.Contains("bottle in range on fire: True, sounds [ignite]; bottle behind the wall on fire: False", printed);
    }
}
