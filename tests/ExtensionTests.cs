/*
 * Checks the AdditionalExtension helpers against worked numbers: ground-plane (XZ) distances and
 * angles, nearest and extreme picks over lists, side tests around a forward vector, angle
 * normalization, number formatting and count labels, bit masks, line intersection, step-limited
 * movement and turning, coroutine timers, list statistics and parent activation. Tests on plain
 * vectors need no scene. Tests that create GameObjects or run timers load one first. Two helpers
 * build a transform at a position and compare vectors within a small tolerance.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ExtensionTests
{
    static Transform At(float x, float y, float z)
    {
        // Each call creates a new scene object, so callers load a scene first.
        var go = new GameObject("point");
        go.transform.position = new Vector3(x, y, z);
        return go.transform;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // The tolerance is on the length of the difference, 1e-4, and both vectors appear in the
        // failure message.
        Assert.True((expected - actual).magnitude < 1e-4f, expected + " != " + actual);
    }

    [Fact]
    public void Job27_AdditionalExtension_turns_measures_and_picks_in_the_house()
    {
        Game.Load("House");
        Game.Frames(2);
        Transform follower = Game.Find("Follower").transform, lamp = Game.Find("Lamp").transform, wall = Game.Find("Wall").transform;
        follower.LookXZ(lamp);
        // LookXZ turns the follower only in the ground plane, so forward equals the flattened
        // direction to the lamp.
        Near((lamp.position - follower.position).ToY().normalized, follower.forward);
        // The scene places follower and lamp so that their squared horizontal offsets sum to 137.
        Assert.Equal(Mathf.Sqrt(137), follower.DistanceXZ(lamp.position), 4);
        Assert.Same(lamp, follower.position.NearestTransformXZ(new List<Transform> { wall, lamp }));
        // After the turn toward the lamp, the wall lies on the follower's right.
        Assert.True(follower.forward.IsRight(wall.position - follower.position));
        Assert.False(follower.forward.IsLeft(wall.position - follower.position));

        AlertTarget player = Game.Find<AlertTarget>("Player1"), human = Game.Find<AlertTarget>("Human");
        var targets = new List<AlertTarget> { player, null, human };
        human.enabled = false;
        // ActiveList drops the null and the disabled target and returns a new list; the original
        // keeps all three entries.
        Assert.Equal(new[] { player }, targets.ActiveList());
        Assert.Equal(3, targets.Count);

        int fired = 0;
        // The timer returns a handle and fires once, between 0.45 s and 0.55 s.
        Assert.NotNull(follower.GetComponent<SimpleFollower>().StartTimer(0.5f, () => fired++));
        Game.Seconds(0.45f);
        Assert.Equal(0, fired);
        Game.Seconds(0.1f);
        Assert.Equal(1, fired);
    }

    [Fact]
    public void Ground_plane_measures_ignore_height_and_count_the_radius_edge_inside()
    {
        Assert.Equal(0, new Vector3(1, 0, 1).DistanceXZ(new Vector3(1, 5, 1)));
        // The Vector2 overload treats its y as z: (3, 4) against (0, 7, 0) has offsets 3 and 4, so
        // the distance is 5.
        Assert.Equal(5, new Vector2(3, 4).DistanceXZ(new Vector3(0, 7, 0)));
        // A point exactly on the radius counts as inside, whatever its height.
        Assert.True(Vector3.zero.CheckPointInRadiusXZ(2, new Vector3(2, 9, 0)));
        Assert.False(Vector3.zero.CheckPointInRadiusXZ(2, new Vector3(2.01f, 0, 0)));
        float sqr = 0;
        Assert.False(Vector3.zero.CheckPointInRadiusXZ(1, new Vector3(3, 1, 4), ref sqr));
        // The ref overload reports the squared XZ distance even when the point is outside: 3² + 4²
        // = 25.
        Assert.Equal(25, sqr);

        // The other vector is flattened first: (0, 5, -1) becomes (0, 0, -1), 90° from right.
        Assert.Equal(90, Vector3.right.UnsignedAngleXZ(new Vector3(0, 5, -1)), 3);
        Assert.Equal(45, Vector3.right.UnsignedAngleXZ(new Vector3(1, 0, -1)), 3);
        Assert.Equal(180, Vector3.right.UnsignedAngleXZ(Vector3.left), 3);

        Assert.True(new Vector3(1, 0, 3) == new Vector3(1, 2, 3).ToY());
        Near(new Vector3(1, 0, 0), new Vector3(0, 0, 1).RotateFromY_Deg(-90));
        // Rotation about Y keeps the height: (0, 2, 1) turned 90° gives (-1, 2, 0).
        Near(new Vector3(-1, 2, 0), new Vector3(0, 2, 1).RotateFromY_Deg(90));
        // Left and Right return the ground-plane perpendiculars with y dropped: from (1, 4, 0),
        // Left is +z and Right is -z.
        Assert.True(new Vector3(0, 0, 1) == new Vector3(1, 4, 0).Left());
        Assert.True(new Vector3(0, 0, -1) == new Vector3(1, 4, 0).Right());
    }

    [Fact]
    public void Nearest_of_lists_keep_the_earlier_of_ties_skip_nulls_and_answer_empty_lists()
    {
        Game.Load("StartScene");
        Transform east = At(1, 0, 0), west = At(-1, 0, 0), north = At(0, 0, 3), high = At(0.5f, 10, 0), far = At(50, 0, 0);
        // East and west are both 1 away. The one listed first wins: east here, west in the next
        // list, where a null is also skipped.
        Assert.Same(east, Vector3.zero.NearestTransformXZ(new List<Transform> { east, west, north }));
        Assert.Same(west, Vector3.zero.NearestTransformXZ(new List<Transform> { north, west, null, east }));
        // An empty list yields null.
        Assert.Null(Vector3.zero.NearestTransformXZ(new List<Transform>()));
        Assert.Same(far, Vector3.zero.NearestTransformXZ(new List<Transform> { null, far }));

        // XZ distance ignores the height of 10, so high (0.5 away) beats east. Full 3D distance
        // picks east.
        Assert.Same(high, Vector3.zero.NearestTransformXZ(new List<Transform> { east, high }));
        Assert.Same(east, Vector3.zero.NearestTransform(new List<Transform> { high, east }));
        int index = 5;
        Assert.Same(north.gameObject, Vector3.zero.NearestGameObjectXZ(new List<GameObject> { far.gameObject, north.gameObject }, ref index));
        // The ref index gives the winner's position in the list, and -1 for an empty list.
        Assert.Equal(1, index);
        Assert.Null(Vector3.zero.NearestGameObjectXZ(new List<GameObject>(), ref index));
        Assert.Equal(-1, index);
        // The last argument is left out of the pick, so far wins even though east is nearer.
        Assert.Same(far, Vector3.zero.NearestTransform(new List<Transform> { east, null, far }, east));

        bool exists = true;
        // An empty list returns Vector3.zero and sets exists to false.
        Assert.True(Vector3.zero == Vector3.one.NearestXZ(new List<Vector3>(), ref exists));
        Assert.False(exists);
        // From (1, 1, 1) both points are √2 away in XZ, so the first listed is returned.
        Assert.True(new Vector3(2, 0, 2) == Vector3.one.NearestXZ(new List<Vector3> { new Vector3(2, 0, 2), new Vector3(0, 5, 0) }, ref exists));
        Assert.True(exists);
    }

    [Fact]
    public void MaxY_MinY_and_extremum_heights_keep_the_earlier_of_ties()
    {
        Game.Load("StartScene");
        Transform a = At(0, 1, 0), b = At(5, 1, 0), low = At(0, -2, 0);
        var list = new List<Transform> { a, b, low };
        // a and b share y = 1, and the earlier one wins.
        Assert.Same(a, list.MaxY());
        Assert.Same(low, list.MinY());
        Assert.Null(new List<Transform>().MaxY());
        int index = 0;
        // The expected pick follows the y of the parallel vector list: b's entry, 5, is highest at
        // index 1.
        Assert.Same(b, list.MaxY(new List<Vector3> { Vector3.zero, Vector3.up * 5, Vector3.up * 2 }, ref index));
        Assert.Equal(1, index);
        var nullFirst = new List<Transform> { null, low, a };
        // A leading null is skipped, and the index still counts it: a is at 2, low at 1.
        Assert.Same(a, nullFirst.MaxY());
        Assert.Same(low, nullFirst.MinY());
        Assert.Same(a, nullFirst.MaxY(ref index));
        Assert.Equal(2, index);
        Assert.Same(low, nullFirst.MinY(ref index));
        Assert.Equal(1, index);
        // Again the parallel vectors decide, not the transforms' heights: low's -1 beats a's -2,
        // and a's 1 is below low's 2.
        Assert.Same(low, nullFirst.MaxY(new List<Vector3> { Vector3.zero, Vector3.down, Vector3.down * 2 }, ref index));
        Assert.Same(a, nullFirst.MinY(new List<Vector3> { Vector3.zero, Vector3.up * 2, Vector3.up }, ref index));

        var selection = new List<Vector3> { new Vector3(0, 1, 0), new Vector3(1, 4, 0), new Vector3(2, 1, 0) };
        var curve = new List<Vector3> { Vector3.zero, new Vector3(0, 2, 0) };
        // Against this curve, ExtremumY picks the highest point and AExtremumY picks the first.
        Assert.True(new Vector3(1, 4, 0) == selection.ExtremumY(curve));
        Assert.True(new Vector3(0, 1, 0) == selection.AExtremumY(curve));
        // A point level with the curve, or an empty selection, yields Vector3.zero. With an empty
        // curve, AExtremumY returns the single point.
        Assert.True(Vector3.zero == new List<Vector3> { new Vector3(3, 2, 3) }.ExtremumY(new List<Vector3> { new Vector3(0, 2, 0) }));
        Assert.True(Vector3.zero == new List<Vector3>().ExtremumY(curve));
        Assert.True(new Vector3(3, 2, 3) == new List<Vector3> { new Vector3(3, 2, 3) }.AExtremumY(new List<Vector3>()));
    }

    [Fact]
    public void Side_tests_split_the_ground_plane_around_forward_for_any_heading()
    {
        var northEast = new Vector3(1, 0, 1);
        Assert.True(northEast.IsLeft(new Vector3(-1, 0, 1)));
        Assert.False(northEast.IsLeft(new Vector3(1, 0, -1)));
        // Height is ignored, so (1, 3, -1) counts as right of north-east.
        Assert.True(northEast.IsRight(new Vector3(1, 3, -1)));
        // Right lies on the forward side of north-east and left on the backward side.
        Assert.True(northEast.IsForward(Vector3.right));
        Assert.False(northEast.IsForward(Vector3.left));
        Assert.True(northEast.IsBackward(Vector3.left));

        var west = new Vector3(-1, 0, 0);
        Assert.True(west.IsLeft(new Vector3(0.5f, 0, -1)));
        Assert.True(west.IsRight(new Vector3(-3, 0, 1)));
        // The Vector2 forms give the same answers as the Vector3 forms, with y standing for z.
        Assert.True(new Vector2(-1, 0).IsLeft(new Vector2(0.5f, -1)));
        Assert.True(new Vector2(-1, 0).IsRight(new Vector2(-3, 1)));

        // (0.5, 0, 1) is about 63° left of right, so it counts. (1, 0, 0.5) at about 27° does not,
        // and a point on the right never does.
        Assert.True(Vector3.right.IsLeft_Angle45(new Vector3(0.5f, 0, 1)));
        Assert.False(Vector3.right.IsLeft_Angle45(new Vector3(1, 0, 0.5f)));
        Assert.False(Vector3.right.IsLeft_Angle45(new Vector3(0.5f, 0, -1)));
        // (1, 0, 0.2) is about 11° off forward, so it counts; a point facing the other way does
        // not.
        Assert.True(Vector3.right.IsForward_Angle45(new Vector3(1, 0, 0.2f)));
        Assert.False(Vector3.right.IsForward_Angle45(new Vector3(-1, 0, 0.2f)));
    }

    [Fact]
    public void Angles_money_ad_labels_bit_masks_and_intersections()
    {
        // 360 stays 360 rather than wrapping to 0, while 730 wraps to 10 and -30 to 330.
        Assert.Equal(360, 360f.NormalizeAngle());
        Assert.Equal(330, (-30f).NormalizeAngle());
        Assert.Equal(10, 730f.NormalizeAngle());
        Assert.Equal(90, 450f.NormalizeAngleSigned());
        Assert.Equal(-90, (-450f).NormalizeAngleSigned());
        // The signed form keeps -360 as it is but maps ±450 to ±90. The 180 form maps 270 to -90.
        Assert.Equal(-360, (-360f).NormalizeAngleSigned());
        Assert.Equal(-90, 270f.NormalizeAngleSigned180());
        Assert.Equal(90, (-270f).NormalizeAngleSigned180());

        Assert.Equal("999", 999.ToStringMoneyPoints());
        // A dot is put between each group of three digits, counted from the right.
        Assert.Equal("1.005", 1005.ToStringMoneyPoints());
        Assert.Equal("12.340.067", 12340067.ToStringMoneyPoints());
        Assert.Equal("1.000.000", 1000000.ToStringMoneyPoints());

        // Three forms by count: counts ending in 1 but not 11 take the first; 4 and 23 take the
        // second; 0, 5, 11, 14 and 20 take the third.
        Assert.Equal("реклама", AdditionalExtension.ADLabel(1));
        Assert.Equal("рекламы", AdditionalExtension.ADLabel(4));
        Assert.Equal("реклам", AdditionalExtension.ADLabel(5));
        Assert.Equal("реклам", AdditionalExtension.ADLabel(11));
        Assert.Equal("реклам", AdditionalExtension.ADLabel(14));
        Assert.Equal("реклам", AdditionalExtension.ADLabel(20));
        Assert.Equal("реклама", AdditionalExtension.ADLabel(21));
        Assert.Equal("рекламы", AdditionalExtension.ADLabel(23));
        Assert.Equal("реклам", AdditionalExtension.ADLabel(0));

        // 5 is binary 101, so bits 0 and 2 are set and bit 1 is clear. 0 has no bits set.
        Assert.True(5.CheckBitMask(0));
        Assert.False(5.CheckBitMask(1));
        Assert.True(5.CheckBitMask(2));
        Assert.False(0.CheckBitMask(0));

        // Arguments are x1, y1, x2, y2 of one line, then the same for the other. The diagonals of
        // the square from 0 to 2 meet at (1, 1).
        Assert.True(new Vector2(1, 1) == AdditionalExtension.IntersectionPoint(0, 0, 2, 2, 0, 2, 2, 0));
        // The vertical line x = 1 meets the line y = x + 2 through (0, 2) and (2, 4) at (1, 3).
        Assert.True(new Vector2(1, 3) == AdditionalExtension.IntersectionPoint(1, 0, 1, 5, 0, 2, 2, 4));
    }

    [Fact]
    public void Smooth_move_and_turn_go_at_most_delta_and_report_arrival()
    {
        Game.Load("StartScene");
        Transform mover = At(0, 0, 0);
        Assert.False(mover.SmoothMoveToPoint(new Vector3(3, 0, 4), 2));
        // The target is 5 away and each step covers 2, so the first step ends at 2/5 of (3, 0, 4):
        // (1.2, 0, 1.6). Arrival is reported only on the third call.
        Near(new Vector3(1.2f, 0, 1.6f), mover.position);
        Assert.False(mover.SmoothMoveToPoint(new Vector3(3, 0, 4), 2));
        Assert.True(mover.SmoothMoveToPoint(new Vector3(3, 0, 4), 2));
        Near(new Vector3(3, 0, 4), mover.position);

        // The target is due +x from (3, 0, 4), so the heading turns 90° in steps of 30: 30, 60,
        // then 90 with arrival.
        Assert.False(mover.SmoothRotationToPoint(new Vector3(13, 9, 4), 30));
        Assert.Equal(30, mover.eulerAngles.y, 2);
        Assert.False(mover.SmoothRotationToPoint(new Vector3(13, 9, 4), 30));
        Assert.True(mover.SmoothRotationToPoint(new Vector3(13, 9, 4), 30));
        Near(Vector3.right, mover.forward);
        while (!mover.SmoothRotationToPoint(new Vector3(3, 5, 4), 45)) { }
        // These turns toward a point straight above end at the identity rotation.
        Assert.True(mover.rotation == Quaternion.identity);

        while (!mover.SmoothRotationToVector(new Vector3(0, 1, 1), 20)) { }
        // Turning to a vector also pitches, so forward ends along the normalized (0, 1, 1).
        Near(new Vector3(0, 1, 1).normalized, mover.forward);

        Transform child = At(0, 0, 0);
        child.SetParent(At(10, 0, 0), false);
        // The step of 5 covers the distance of 1 in one call. The parent at (10, 0, 0) puts the
        // world position at (10, 0, 1).
        Assert.True(child.SmoothMoveToLocalPosition(new Vector3(0, 0, 1), 5));
        Near(new Vector3(10, 0, 1), child.position);
    }

    [Fact]
    public void Timers_wait_scaled_or_unscaled_time_and_die_with_their_object()
    {
        Game.Load("StartScene");
        MonoBehaviour host = Game.Find<ClickDebug>("ClickDebug");
        // A zero delay or a null action starts nothing and returns null.
        Assert.Null(host.StartTimer(0, () => { }));
        Assert.Null(host.StartTimerRealtime(1, null));
        int scaled = 0, real = 0, endOfFrame = 0, cut = 0;
        host.StartTimer(0.5f, () => scaled++);
        host.StartTimerRealtime(0.5f, () => real++);
        host.StartTimerForEndOfFrame(() => endOfFrame++);
        MonoBehaviour dropdown = Game.Find<DropdownSample>("DropdownSample");
        dropdown.StartTimer(0.2f, () => cut++);
        // Deactivating the object stops its coroutines, so the 0.2 s timer never fires.
        dropdown.gameObject.SetActive(false);

        Time.timeScale = 0;
        Game.Frames(1);
        Assert.Equal(1, endOfFrame);
        Game.Seconds(0.6f);
        // With timeScale at 0, the scaled timer waits while the realtime timer fires. The
        // end-of-frame timer ran after one frame.
        Assert.Equal(new[] { 0, 1 }, new[] { scaled, real });
        Time.timeScale = 1;
        Game.Seconds(0.6f);
        Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { scaled, real, endOfFrame, cut });
    }

    [Fact]
    public void List_statistics_debug_strings_and_object_checks()
    {
        Assert.Equal(0, new List<float>().ADV());
        // ADV gives 3 for {1, 2, 6} and 0 for an empty list. Max also answers 0 when empty, and -1
        // for all-negative input.
        Assert.Equal(3, new List<float> { 1, 2, 6 }.ADV());
        Assert.Equal(0, new List<float>().Max());
        Assert.Equal(-1, new List<float> { -3, -1, -2 }.Max());
        Assert.Equal(5, new List<float> { 1, 5, 5 }.Moda());
        Assert.Equal("1 2 ", new List<int> { 1, 2 }.DebugString());
        // Ints are each followed by one space, strings by two.
        Assert.Equal("a  b  ", new List<string> { "a", "b" }.DebugString());
        Assert.Null(new List<MonoBehaviour>().RandomItem());
        // IsEqual compares all four channels, so a different alpha makes the colors unequal.
        Assert.True(new Color32(1, 2, 3, 4).IsEqual(new Color32(1, 2, 3, 4)));
        Assert.False(new Color32(1, 2, 3, 4).IsEqual(new Color32(1, 2, 3, 5)));

        Game.Load("StartScene");
        Transform top = At(0, 0, 0), middle = At(0, 0, 0), child = At(0, 0, 0);
        middle.SetParent(top);
        child.SetParent(middle);
        top.gameObject.SetActive(false);
        middle.gameObject.SetActive(false);
        child.gameObject.SetActive(false);
        Assert.False(middle.gameObject.IsVisible());
        child.ActivateAllParents();
        Assert.True(middle.gameObject.IsVisible());
        // ActivateAllParents turns on each ancestor but leaves the child's own active flag off.
        Assert.False(child.gameObject.activeSelf);
    }
}
