using System.Linq;
using Dreamteck.Splines;
using UnityEngine;
using Xunit;

/// <summary>Jobs 33 and 34 of JOBS.md: the level tools and the earlier movers and cameras, which no scene of today
/// holds, put on a race scene's objects by the host's commands (new, add, set) and set going as their callers would.
/// Job 35 is in MultiKeyDictionaryTests.</summary>
public class ToolsJobsTests : RaceWorld
{
    static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) =>
        Assert.True((expected - actual).magnitude < within, "expected " + expected + ", got " + actual);

    /// <summary>How far a point is from lane 0 of Track400 (seen from above): its straights at z = ±r for |x| up to
    /// S/2, its bends round (±S/2, 0).</summary>
    static float OffLane0(Vector3 p)
    {
        Vector3 start = Get<Transform>("Chemin0").GetChild(0).position; // (-S/2, 0, -r)
        float halfS = -start.x, r = -start.z;
        return Mathf.Abs(p.x) <= halfS ? Mathf.Abs(Mathf.Abs(p.z) - r) : Mathf.Abs(new Vector2(Mathf.Abs(p.x) - halfS, p.z).magnitude - r);
    }

    [Fact] // 33: the waypoints of lane 2, made from lane 0
    public void Job33_WaypointGeneratorCopiesALaneNumberGapsToItsRight()
    {
        Load("Track400");
        Do("new LanePoint", "add Chemin0 WaypointGenerator", "set Chemin0 WaypointGenerator prefabToCreate LanePoint",
           "set Chemin0 WaypointGenerator dstEntreJoueurs 2", "set Chemin0 WaypointGenerator number 2", "call Chemin0 WaypointGenerator GeneratePrefabs");
        Transform lane = Get<Transform>("Chemin0"), copy = Get<Transform>("LanePoint(Clone)");
        Assert.Null(copy.parent);
        Assert.Equal(lane.childCount, copy.childCount);
        for (int j = 0; j < lane.childCount; j++) Near(lane.GetChild(j).position + 4 * lane.GetChild(j).right, copy.GetChild(j).position);
        Near(Get<Transform>("Chemin2").GetChild(0).position, copy.GetChild(0).position);
        NoErrors();
    }

    [Fact] // 33: rough points drawn round the first bend, put on the curve through lane 0's waypoints
    public void Job33_SplineComputerModifierPutsTheSplinePointsOnTheCurveThroughTheWaypoints()
    {
        Load("Track400");
        Do("new Spline", "add Spline SplineComputer",
           "call Spline SplineComputer SetPoints \"-200,0,-37;200,0,-40;268,0,-32;281,1,4;265,0,33;200,0,41\" World",
           "add Spline SplineComputerModifier", "set Spline SplineComputerModifier Waypoint Chemin0",
           "set Spline SplineComputerModifier splineComputer Spline", "set Spline SplineComputerModifier distanceEntreWaypoints 30",
           "call Spline SplineComputerModifier upDateSpline");
        Vector3[] points = Get<SplineComputer>("Spline").GetPoints(SplineComputer.Space.World).Select(p => p.position).ToArray();
        Assert.Equal(6, points.Length);
        foreach (var p in points)
        {
            Assert.InRange(OffLane0(p), 0f, 0.5f); // the Bezier through waypoints 30 apart keeps near the lane (0.2 off on the bend)
            Assert.Equal(0f, p.y, 3);
        }
        Assert.Equal(-200f, points[0].x, 1);
        NoErrors();
    }

    [Fact] // 33: a point nearest waypoint 0 is put on the curve that ends there, not left unplaced
    public void TheSplinePointsNearTheFirstWaypointArePlacedToo()
    {
        Load("Track400");
        Do("new Spline", "add Spline SplineComputer");
        Vector3 w1 = Get<Transform>("Chemin0").GetChild(1).position;
        Do("call Spline SplineComputer SetPoints \"" + (w1.x - 29) + ",0," + w1.z + ";" + (w1.x + 30) + ",0," + w1.z + "\" World",
           "add Spline SplineComputerModifier", "set Spline SplineComputerModifier Waypoint Chemin0",
           "set Spline SplineComputerModifier splineComputer Spline", "set Spline SplineComputerModifier distanceEntreWaypoints 30",
           "call Spline SplineComputerModifier upDateSpline");
        foreach (var p in Get<SplineComputer>("Spline").GetPoints(SplineComputer.Space.World))
            Assert.False(float.IsNaN(p.position.x) || float.IsNaN(p.position.z));
    }

    [Theory] // 34: a cart on the path tagged "Waypoints" (lane 3), with a Rigidbody that rests on the ground
    [InlineData("MoveOnPath")]
    [InlineData("MoveOnPath2")]
    public void Job34_TheEarlierMoversDriveARigidbodyRoundTheWaypointsPath(string mover)
    {
        Load("Track100");
        Do("set Chemin3 GameObject tag Waypoints", "new Cart", "add Cart BoxCollider", "set Cart BoxCollider center 0,0.5,0",
           "add Cart Rigidbody", "add Cart " + mover, "set Cart " + mover + " speed 10", "wait 20");
        Transform cart = Get<Transform>("Cart");
        Vector3 start = Get<Transform>("Chemin3").GetChild(0).position;      // (-S/2, 0, -r) of lane 3
        Assert.InRange(cart.position.z, -start.z - 0.75f, -start.z + 0.75f); // round the bend, on the top straight
        Assert.InRange(cart.position.x, start.x + 5f, -start.x - 5f);
        Assert.Equal(0f, cart.position.y, 2);
        Assert.Equal(270f, cart.eulerAngles.y, 0);                           // running along -x
        NoErrors();
    }

    [Theory] // 34: the brake, ticked in the inspector as a cart runs along +x, slows it along its way, not sideways
    [InlineData("MoveOnPath")]
    [InlineData("MoveOnPath2")]
    public void TheEarlierMoversBrakeAgainstTheirMotion(string mover)
    {
        Load("Track100");
        Do("set Chemin3 GameObject tag Waypoints", "new Cart", "add Cart BoxCollider", "set Cart BoxCollider center 0,0.5,0",
           "add Cart Rigidbody", "add Cart " + mover, "set Cart " + mover + " speed 10");
        Transform cart = Get<Transform>("Cart");
        WaitUntil(() => cart.position.x > Get<Transform>("Chemin3").GetChild(3).position.x, 5);
        Assert.Equal(10f, Get<Rigidbody>("Cart").velocity.x, 0);
        Do("set Cart " + mover + " freiner true");
        Vector3 v = Get<Rigidbody>("Cart").velocity;
        Assert.Equal(0f, v.z, 1);
        Assert.InRange(v.x, 7f, 9f); // one step of -11 v: 10 less 2.2
        NoErrors();
    }

    [Fact] // 34: a U-turn late in a segment (J) turns the cart where it stands, and it runs back
    public void MoveOnPath2TurnsRoundWhereTheCartStands()
    {
        Load("Track100");
        Do("set Chemin3 GameObject tag Waypoints", "new Cart", "add Cart BoxCollider", "set Cart BoxCollider center 0,0.5,0",
           "add Cart Rigidbody", "add Cart MoveOnPath2", "set Cart MoveOnPath2 speed 10");
        Transform cart = Get<Transform>("Cart");
        Vector3 w4 = Get<Transform>("Chemin3").GetChild(4).position, w5 = Get<Transform>("Chemin3").GetChild(5).position;
        WaitUntil(() => cart.position.x > w4.x + 0.8f * (w5.x - w4.x), 5);
        Do("key j");
        for (int i = 0; i < 10; i++)
        {
            float x = cart.position.x;
            Do("wait 0.02");
            Assert.InRange(cart.position.x, x - 0.5f, x + 0.5f); // no leap to the same t on the reversed segment
        }
        float turned = cart.position.x;
        Do("wait 2");
        Assert.True(cart.position.x < turned - 10f);
        Assert.Equal(270f, cart.eulerAngles.y, 0);
        NoErrors();
    }

    [Theory] // 34: a camera following the player as they run down the first straight (+x), player number 1
    [InlineData("SmoothFollow", -10f, 5f, 0f, 90f)]                   // distance 10 behind, height 5, looking at them
    [InlineData("SmoothFollow2D_old", -5.86f, 3f, -0.55f, 75.29f)]    // the offset and angles for player 1
    public void Job34_TheEarlierCamerasFollowTheRunningPlayer(string camera, float dx, float dy, float dz, float yaw)
    {
        FootpodRace("Track400");
        Do("new Cam", "add Cam " + camera, "set Cam " + camera + " target " + Player.name, "ant footpod 3.5", "wait 5");
        Assert.InRange(Local.distanceParcourue, 30f, 60f);
        Near(Player.transform.position + new Vector3(dx, dy, dz), Get<Transform>("Cam").position);
        Assert.Equal(yaw, Get<Transform>("Cam").eulerAngles.y, 1);
        NoErrors();
    }

    [Fact] // 34: a character on the Motor runs at its speed, and its Animator follows the ground and the wall it meets
    public void Job34_AdvancedMovementAndAdditionalAnimationSupportRunTheMotorAndSetItsAnimator()
    {
        Load("Track100");
        Do("new Wall", "add Wall BoxCollider", "set Wall BoxCollider size 1,4,6", "set Wall Transform position 10,2,-28",
           "new Runner", "set Runner Transform position -20,0,-28", "add Runner BoxCollider", "set Runner BoxCollider center 0,0.5,0",
           "add Runner Animator", "add Runner AdvancedMovement", "add Runner AdditionalAnimationSupport", "wait 2");
        var anim = Get<Animator>("Runner");
        Assert.Equal(12f, anim.GetFloat("Speed"), 1);
        Assert.True(anim.GetBool("Grounded"));
        Assert.Equal(0f, anim.GetLayerWeight(1));
        WaitUntil(() => anim.GetLayerWeight(1) > 0.5f, 1f); // against the wall, on the ground: layer 1 blends in
        Assert.True(Get<Motor>("Runner").collision.wallCollision);
        Assert.False(anim.GetBool("Wall"));
        Do("wait 2");                                       // past it (the stand-in's bodies go through walls)
        Assert.InRange(anim.GetLayerWeight(1), 0f, 0.01f);
        Assert.True(Get<Transform>("Runner").position.x > 20f);
        NoErrors();
    }
}
