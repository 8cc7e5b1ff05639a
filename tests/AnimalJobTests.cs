/*
 * Scenario tests for the House scene, driven frame by frame through the Game helper. They check
 * four sets of behaviour: the routines of the cat, dog, human and parrot; their view-cone and
 * hearing detectors; the NavMesh walker and the IK controller; and the effect pool. The checks
 * compare durations, positions, sounds and flags. Every test starts with Game.Load, and most run a
 * few frames before reading state. Until returns the elapsed seconds, so a test can assert a time
 * window rather than merely wait. PlaceP1 teleports the controlled player to provoke or end a
 * reaction, and Active counts only live clones, so pooled objects that were switched off are not
 * counted.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Nicoplv.Characters;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class AnimalJobTests
{
    /// <summary>Runs frames until the condition holds and returns the seconds it took; fails past maxSeconds.</summary>
    static float Until(Func<bool> condition, float maxSeconds)
    {
        // The condition is tested before each frame, so one that already holds returns 0. With 60
        // counted frames per second, maxSeconds 3 gives frames 0 to 180: 181 checks and 180 frames
        // run.
        for (int frame = 0; frame <= maxSeconds * 60; frame++)
        {
            if (condition()) return frame / 60f;
            Game.Frames(1);
        }
        // Assert.Fail throws, so the return after it is never reached and only satisfies the
        // return type.
        Assert.Fail("not reached within " + maxSeconds + " s");
        return 0;
    }

    static FieldInfo Private(object target, string name)
    {
        // The lookup uses the runtime type and finds public or non-public instance fields, but not
        // private fields declared in a base class. A missing name gives null, and a later SetValue
        // on that null throws.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
    }

    /// <summary>The controlled Player1 (after the first frame), put at a point.</summary>
    static Player PlaceP1(Vector3 point)
    {
        Player player = Game.Find<Player>("Player1");
        // Warp moves the agent and its object to the point at once instead of walking, so callers
        // must account for the detectors noticing the player on a later frame.
        player.GetComponent<NavMeshAgent>().Warp(point);
        return player;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // The tolerance is on the length of the difference, not per component, so directions built
        // by rotations pass despite float rounding.
        Assert.True((expected - actual).magnitude < 0.001f, expected + " != " + actual);
    }

    static List<GameObject> Active(string name)
    {
        var list = new List<GameObject>();
        // Only objects active in the hierarchy count, so pooled clones that were switched off, or
        // sit under an inactive parent, are left out. Clone names carry the (Clone) suffix that
        // instantiation adds.
        foreach (GameObject go in EngineLoop.Objects) if (go.name == name && go.activeInHierarchy) list.Add(go);
        return list;
    }

    [Fact]
    public void Job14_Hit_bleeds_at_the_nearest_bone_and_death_turns_on_the_ragdoll()
    {
        Game.Load("House");
        var characters = new Character_Base[] { Game.Find<Cat>("Cat"), Game.Find<Dog>("Dog"), Game.Find<Human>("Human"), Game.Find<Parrot>("Parrot"), Game.Find<Player>("Player1") };
        // The ragdolls are switched on before any frame has run, and the asserts after two frames
        // expect every character to come up with its animator on and every bone body kinematic
        // anyway.
        foreach (Character_Base character in characters) character.ragdoll.ActivateRagdoll();
        Game.Frames(2);
        foreach (Character_Base character in characters)
        {
            Assert.True(character.ragdoll.animator.enabled, character.name + " starts with its ragdoll off");
            Assert.All(character.ragdoll.bonesRB, rb => Assert.True(rb.isKinematic));
        }
        Human human = Game.Find<Human>("Human");
        Transform hips = Game.Find("HumanHips").transform, head = Game.Find("HumanHead").transform;
        CharacterPart part = head.GetComponent<CharacterPart>();
        // The head part shares the Human's center and radius, while gravityMass 3 is a per-part
        // value.
        Assert.Same(human.center, part.center);
        Assert.Equal(human.radius, part.radius);
        Assert.Equal(3f, part.gravityMass);

        // Health starts at 1, so a 0.5 hit leaves 0.5. The splash is parented to the hips, the
        // bone nearest a point 0.1 m in front of them. No bleeding clone appears and the animator
        // stays on while the character lives.
        human.Hit(0.5f, hips.position + Vector3.forward * 0.1f, Vector3.back);
        Assert.Equal(0.5f, human.health, 3);
        GameObject splash = Assert.Single(Active("AnimalBloodSplashFX(Clone)"));
        Assert.Same(hips, splash.transform.parent);
        Assert.Empty(Active("AnimalBloodFX(Clone)"));
        Assert.True(Game.Find<Animator>("Human").enabled);

        // A further 0.6 takes health from 0.5 to -0.1. At death the bleeding effect goes on the
        // head, the ragdoll takes over, the AlertTarget is disabled and it leaves AlertTarget.all.
        human.Hit(0.6f, head.position, Vector3.back);
        Assert.False(human.IsLife);
        Assert.Same(head, Assert.Single(Active("AnimalBloodFX(Clone)")).transform.parent);
        RagdollController ragdoll = human.ragdoll;
        Assert.False(ragdoll.animator.enabled);
        Assert.False(ragdoll.mainCollider.enabled);
        Assert.All(ragdoll.bonesRB, rb => Assert.False(rb.isKinematic));
        Assert.All(ragdoll.bonesColliders, c => Assert.True(c.enabled));
        Assert.False(human.GetComponent<AlertTarget>().enabled);
        Assert.DoesNotContain(human.GetComponent<AlertTarget>(), AlertTarget.all);

        // A hit on a dead character still adds a splash, making two, but health stays at -0.1
        // instead of dropping to -1.1.
        human.Hit(1, head.position, Vector3.back);
        Assert.Equal(-0.1f, human.health, 3);
        Assert.Equal(2, Active("AnimalBloodSplashFX(Clone)").Count);
    }

    [Fact]
    public void Character_Base_without_ragdoll_or_blood_and_RagdollController_AutoSetup()
    {
        Game.Load("House");
        Game.Frames(2);
        Human human = Game.Find<Human>("Human");
        RagdollController ragdoll = human.ragdoll;
        // With no ragdoll reference, the splash falls back to the character's own transform rather
        // than a bone.
        human.ragdoll = null;
        human.Hit(0.3f, human.center.position, Vector3.left);
        Assert.Same(human.transform, Assert.Single(Active("AnimalBloodSplashFX(Clone)")).transform.parent);
        Assert.True(human.IsLife);

        Parrot parrot = Game.Find<Parrot>("Parrot");
        // Without bloodFX, a lethal hit still kills the parrot, no bleeding clone appears, and the
        // splash count stays at one.
        parrot.bloodFX = null;
        parrot.Hit(2, parrot.center.position, Vector3.left);
        Assert.False(parrot.IsLife);
        Assert.Single(Active("AnimalBloodSplashFX(Clone)"));
        Assert.Empty(Active("AnimalBloodFX(Clone)"));

        Transform spine = Game.Find("HumanSpine").transform;
        // The spine is put on layer 0 and every reference is cleared, so AutoSetup must rebuild
        // them all.
        spine.gameObject.layer = 0;
        ragdoll.bonesRB = null;
        ragdoll.bonesColliders = null;
        ragdoll.mainRB = null;
        ragdoll.mainCollider = null;
        // AutoSetup takes the main body and box collider from the root and collects the three
        // bones in hierarchy order, each paired with its own collider. It also moves each bone to
        // Scenes.RagdollLayer with the controller's drag as linear damping, as the spine check
        // shows.
        ragdoll.AutoSetup();
        Assert.Same(human.GetComponent<Rigidbody>(), ragdoll.mainRB);
        Assert.Same(human.GetComponent<BoxCollider>(), ragdoll.mainCollider);
        string[] bones = { "HumanHips", "HumanSpine", "HumanHead" };
        Assert.Equal(3, ragdoll.bonesRB.Length);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(bones[i], ragdoll.bonesRB[i].name);
            Assert.Same(ragdoll.bonesRB[i].GetComponent<Collider>(), ragdoll.bonesColliders[i]);
        }
        Assert.Equal(Scenes.RagdollLayer, spine.gameObject.layer);
        Assert.Equal(ragdoll.drag, spine.GetComponent<Rigidbody>().linearDamping);

        // A dead parrot must stop turning: its rotation matches 11 s later, within the quaternion
        // equality tolerance.
        Quaternion turn = parrot.transform.rotation;
        Game.Seconds(11);
        Assert.Equal(turn, parrot.transform.rotation);
    }

    [Fact]
    public void Job15_Cat_eats_sleeps_uses_toilet_and_hides_when_alerted()
    {
        Game.Load("House");
        Game.Frames(1);
        Cat cat = Game.Find<Cat>("Cat");
        GameObject eatFX = Game.Find("CatEatFX"), sleepFX = Game.Find("CatSleepFX"), toiletFX = Game.Find("CatToiletFX");
        GameObject detector = Game.Find("CatDetector"), scared = Game.Find("CatScaredFX");

        // Each of the cat's three stops (eating, sleeping, toilet) lasts about 5 s, accepted as
        // 4.9 to 5.1. The detector is off only while it sleeps, and no reaction sound plays during
        // the routine.
        Until(() => eatFX.activeSelf, 3);
        Assert.True(Vector3.Distance(cat.transform.position, Game.Find("CatEatPoint").transform.position) <= 0.25f);
        Assert.InRange(Until(() => !eatFX.activeSelf, 6), 4.9f, 5.1f);
        Until(() => sleepFX.activeSelf, 4);
        Assert.Equal(Game.Find("CatSleepPoint").transform.position, cat.transform.position);
        Assert.False(detector.activeSelf);
        Assert.InRange(Until(() => !sleepFX.activeSelf, 6), 4.9f, 5.1f);
        Assert.True(detector.activeSelf);
        Until(() => toiletFX.activeSelf, 3);
        Assert.Equal(Game.Find("CatToiletPoint").transform.position, cat.transform.position);
        Assert.InRange(Until(() => !toiletFX.activeSelf, 6), 4.9f, 5.1f);
        Assert.DoesNotContain("cat-reaction", Game.sounds);

        Game.Frames(10);
        // A player 3 m in front triggers the reaction sound and the scared effect within 1 s. The
        // player is then sent far away so nothing re-alerts the cat while it runs to a hiding
        // point.
        PlaceP1(cat.transform.position + cat.transform.forward * 3);
        Until(() => Game.sounds.Contains("cat-reaction"), 1);
        Assert.True(scared.activeSelf);
        PlaceP1(new Vector3(-3, 0, -12));
        var hidden = new List<Vector3>();
        for (int i = 1; i <= 3; i++) hidden.Add(Game.Find("CatHiddenPoint" + i).transform.position);
        Until(() => hidden.Exists(p => Vector3.Distance(p, cat.transform.position) <= 0.25f), 5);
        Assert.False(scared.activeSelf);
        Vector3 spot = cat.transform.position;
        // The cat still sits at its spot 0.2 s before hiddenTimeSec runs out and must leave within
        // the next half second.
        Game.Seconds(cat.hiddenTimeSec - 0.2f);
        Assert.Equal(spot, cat.transform.position);
        Until(() => cat.transform.position != spot, 0.5f);
    }

    [Fact]
    public void Cat_alerted_while_escaping_runs_at_once_to_an_unused_hiding_point()
    {
        Game.Load("House");
        Game.Frames(1);
        Cat cat = Game.Find<Cat>("Cat");
        GameObject eatFX = Game.Find("CatEatFX");
        Until(() => eatFX.activeSelf, 3);
        PlaceP1(cat.transform.position + cat.transform.forward * 3);
        Until(() => Game.sounds.Contains("cat-reaction"), 1);
        Assert.False(eatFX.activeSelf);
        PlaceP1(new Vector3(-3, 0, -12));

        var points = new List<Transform>();
        for (int i = 1; i <= 3; i++) points.Add(Game.Find("CatHiddenPoint" + i).transform);
        var visited = new List<Transform>();
        NMA_Walker walker = cat.GetComponent<NMA_Walker>();
        // There are four escapes: the first comes from the player alert, the rest from invoking
        // the detector event directly. Each alert must move the cat within two frames even while
        // it is still running. Waiting for departure and then arrival finds each stop.
        for (int run = 0; run < 4; run++)
        {
            if (run > 0) Game.Find<AlertDetector>("CatDetector").alertEvent.Invoke();
            Vector3 from = cat.transform.position;
            Game.Frames(2);
            if (run > 0) Assert.NotEqual(from, cat.transform.position);
            Until(() => !walker.DestinationIsReached(), 3);
            Until(() => walker.DestinationIsReached(), 4);
            visited.Add(points.Find(p => Vector3.Distance(p.position, cat.transform.position) <= 0.25f));
        }
        Assert.DoesNotContain(null, visited);
        // The first three stops must be three different hiding points, while the fourth may repeat
        // one. Only one reaction sound plays for all four alerts.
        Assert.Equal(3, new HashSet<Transform>(visited.GetRange(0, 3)).Count);
        Assert.Single(Game.sounds.FindAll(s => s == "cat-reaction"));
    }

    [Fact]
    public void Job16_Dog_patrols_eats_sleeps_chases_bites_and_checks_noises()
    {
        Game.Load("House");
        Game.Frames(1);
        Dog dog = Game.Find<Dog>("Dog");
        Transform tr = dog.transform;
        float atPoints = 0;
        Until(() =>
        {
            // Each frame spent within 0.6 m of any security point adds 1/60 s. Of the patrol up to
            // eating, 20 to 30 s must be spent at the points.
            if (dog.securityPoints.Exists(p => Vector3.Distance(p.position, tr.position) <= 0.6f)) atPoints += 1 / 60f;
            return dog.eatFX.activeSelf;
        }, 45);
        Assert.InRange(atPoints, 20, 30);
        Assert.True(Vector3.Distance(dog.eatPoint.position, tr.position) <= 0.6f);
        // Eating and sleeping each last about 10 s, and the alert detector is off only during
        // sleep.
        Assert.InRange(Until(() => !dog.eatFX.activeSelf, 11), 9.9f, 10.2f);
        Until(() => dog.sleepFX.activeSelf, 3);
        Assert.False(dog.alertDetector.gameObject.activeSelf);
        Assert.InRange(Until(() => !dog.sleepFX.activeSelf, 11), 9.9f, 10.2f);
        Assert.True(dog.alertDetector.gameObject.activeSelf);

        GameObject noisePrefab = Game.Find<DynamicObstacle>("Chair").noisePrefab.gameObject;
        Vector3 noise = new Vector3(12, 0, -8);
        // A noise at (12, 0, -8): the dog walks there and arrives within 0.6 m. It then stands 3.4
        // to 3.7 s, turning more than 170 degrees, before walking off.
        Pooler.Instance.CreateEffect(noisePrefab, noise, null, 2);
        Until(() => dog.walker.DestinationIsReached() && Vector3.Distance(noise, tr.position) <= 0.6f, 5);
        Vector3 start = tr.forward;
        float widest = 0;
        float turning = Until(() =>
        {
            widest = Mathf.Max(widest, Vector3.Angle(start, tr.forward));
            return !dog.walker.DestinationIsReached();
        }, 5);
        Assert.InRange(turning, 3.4f, 3.7f);
        Assert.True(widest > 170);
        Assert.True(Vector3.Distance(noise, tr.position) <= 0.7f);

        // A player 3 m ahead turns on the dog's noise. One bite takes health from 1 to 0.9 inside
        // attackDistance and a dog- sound plays. Disabling the player's AlertTarget sends the dog
        // back toward a security point with its noise off.
        Player player = PlaceP1(tr.position + tr.forward * 3);
        Until(() => dog.myNoise.gameObject.activeSelf, 1);
        Until(() => player.health < 1, 3);
        Assert.Equal(0.9f, player.health, 3);
        Assert.True(Vector3.Distance(player.transform.position, tr.position) < dog.attackDistance);
        Assert.Contains(Game.sounds, s => s.StartsWith("dog-"));
        player.GetComponent<AlertTarget>().enabled = false;
        Until(() => !dog.walker.DestinationIsReached(), 3);
        Assert.Contains(dog.securityPoints, p => p.position == dog.walker.targetPoint);
        Assert.False(dog.myNoise.gameObject.activeSelf);
    }

    [Fact]
    public void Dog_bites_every_2_s_in_reach_and_chases_again_once_the_target_leaves()
    {
        Game.Load("House");
        Game.Frames(5);
        Dog dog = Game.Find<Dog>("Dog");
        Player player = PlaceP1(dog.transform.position + dog.transform.forward * 3);
        Until(() => player.health < 1, 3);
        // Bites land about 2 s apart: 0.9 after the first, 0.8 and 0.7 after the next two. Each
        // threshold crossing is timed at 1.95 to 2.1 s.
        Assert.InRange(Until(() => player.health < 0.85f, 3), 1.95f, 2.1f);
        Assert.InRange(Until(() => player.health < 0.75f, 3), 1.95f, 2.1f);

        Vector3 away = dog.transform.position + Vector3.right * 4;
        float health = player.health;
        PlaceP1(away);
        // The player moves 4 m to the right. The dog must target that point and walk with no bite
        // on the way, and once in reach it must bite within 0.2 s instead of waiting out the 2 s
        // gap.
        Until(() => dog.walker.targetPoint == away && !dog.walker.DestinationIsReached(), 2.2f);
        Assert.Equal(health, player.health);
        Until(() => Vector3.Distance(away, dog.transform.position) < dog.attackDistance, 2);
        Until(() => player.health < health - 0.05f, 0.2f);

        // At 0.1 health the next bite kills. The dog must then return to a security point without
        // any exception in the logs.
        player.health = 0.1f;
        Until(() => !player.IsLife, 2.2f);
        Until(() => dog.securityPoints.Exists(p => p.position == dog.walker.targetPoint), 3);
        Assert.DoesNotContain(Game.logs, line => line.Contains("Exception"));
    }

    [Fact]
    public void Dog_ignores_alerts_while_attacking_and_noises_interrupt_only_its_passive_steps()
    {
        Game.Load("House");
        Game.Frames(5);
        Dog dog = Game.Find<Dog>("Dog");
        GameObject noisePrefab = Game.Find<DynamicObstacle>("Chair").noisePrefab.gameObject;
        Vector3 first = dog.transform.position + Vector3.back * 14;
        Pooler.Instance.CreateEffect(noisePrefab, first, null, 20);
        // A noise 14 m behind becomes the target within 0.6 s. A nearer noise made during that
        // walk must not replace it.
        Until(() => dog.walker.targetPoint == first, 0.6f);
        Pooler.Instance.CreateEffect(noisePrefab, dog.transform.position + Vector3.left * 4, null, 20);
        Game.Seconds(0.6f);
        Assert.Equal(first, dog.walker.targetPoint);

        Player player = PlaceP1(dog.transform.position + dog.transform.forward * 3);
        Until(() => player.health < 1, 3);
        // While the dog attacks, both an alert and a fresh noise are ignored. After 1.5 s only the
        // first bite has landed (0.9) and the target is still the player, and the second bite
        // comes within the following second.
        dog.alertDetector.alertEvent.Invoke();
        Pooler.Instance.CreateEffect(noisePrefab, dog.transform.position + Vector3.forward * 5, null, 20);
        Game.Seconds(1.5f);
        Assert.Equal(0.9f, player.health, 3);
        Assert.Equal(player.transform.position, dog.walker.targetPoint);
        Until(() => player.health < 0.85f, 1);
    }

    [Fact]
    public void Job17_Human_watches_tv_sleeps_eats_checks_noises_and_shoots_a_player_in_view()
    {
        Game.Load("House");
        Game.Frames(1);
        Human human = Game.Find<Human>("Human");
        Animator animator = human.GetComponent<Animator>();
        FaceAnimator face = human.GetComponent<FaceAnimator>();
        NMA_Walker walker = human.GetComponent<NMA_Walker>();
        GameObject sleepFX = Game.Find("HumanSleepFX"), detector = Game.Find("HumanDetector");
        Transform tv = Game.Find("HumanTVPoint").transform;

        // blend_idle at 1 marks the human sitting at the TV point. After 30 s (29.9 to 30.1) it
        // sleeps in bed with relieved eyes, a confused mouth and its detector off.
        Until(() => animator.GetFloat("blend_idle") == 1, 3);
        Assert.Equal(tv.position, human.transform.position);
        Assert.InRange(Until(() => sleepFX.activeSelf, 31), 29.9f, 30.1f);
        Assert.Equal(Game.Find("HumanBedPoint").transform.position, human.transform.position);
        Assert.Equal(FaceAnimator.EyeExpressions.Relieved, face.eye);
        Assert.Equal(FaceAnimator.MouthExpressions.Confused, face.mouth);
        Assert.False(detector.activeSelf);
        // Setting the private timer to 110 makes waking come about 10 s later, with default eyes
        // and the detector back on.
        Private(human, "timer").SetValue(human, 110f);
        Assert.InRange(Until(() => !sleepFX.activeSelf, 11), 9.9f, 10.1f);
        Assert.Equal(FaceAnimator.EyeExpressions.Default, face.eye);
        Assert.True(detector.activeSelf);
        // It then reaches the fridge within 0.25 m and plays blend_action 1 for about 10 s before
        // heading back to the TV.
        Until(() => animator.GetBool("action"), 5);
        Assert.True(Vector3.Distance(Game.Find("HumanFridgePoint").transform.position, human.transform.position) <= 0.25f);
        Assert.Equal(1, animator.GetFloat("blend_action"));
        Assert.InRange(Until(() => walker.targetPoint == tv.position, 11), 9.9f, 10.1f);

        Vector3 noise = human.transform.position + Vector3.back * 4;
        // A noise 4 m behind: the target is set within 0.6 s and reached within 2 s. The human
        // then looks round over 170 degrees for 3.4 to 3.7 s before returning to the TV.
        Pooler.Instance.CreateEffect(Game.Find<DynamicObstacle>("Chair").noisePrefab.gameObject, noise, null, 5);
        Until(() => walker.targetPoint == noise, 0.6f);
        Until(() => walker.DestinationIsReached(), 2);
        Vector3 start = human.transform.forward;
        float widest = 0;
        float looking = Until(() =>
        {
            widest = Mathf.Max(widest, Vector3.Angle(start, human.transform.forward));
            return walker.targetPoint == tv.position;
        }, 5);
        Assert.InRange(looking, 3.4f, 3.7f);
        Assert.True(widest > 170);

        Until(() => animator.GetFloat("blend_idle") == 1, 3);
        // The player stands 3.2 m ahead and 2.5 m to the side, about 4.06 m away and 38 degrees
        // off forward. The human swaps guns, looks angry, and one shot takes health from 1 to
        // 0.75.
        Player player = PlaceP1(human.transform.position + human.transform.forward * 3.2f - human.transform.right * 2.5f);
        Until(() => Game.sounds.Contains("human-shot"), 3);
        Assert.True(human.activeGun.gameObject.activeSelf);
        Assert.False(human.passiveGun.gameObject.activeSelf);
        Assert.Equal(FaceAnimator.EyeExpressions.Angry, face.eye);
        Assert.Equal(FaceAnimator.MouthExpressions.Angry, face.mouth);
        Until(() => player.health < 1, 1);
        Assert.Equal(0.75f, player.health, 3);
    }

    /// <summary>Waits for the Human to sit at the TV and puts Player1 in its view at that distance.</summary>
    static Player BeforeHumanAtTv(Human human, float distance)
    {
        Until(() => human.GetComponent<Animator>().GetFloat("blend_idle") == 1, 5);
        Transform tr = human.transform;
        // The offset of 0.8 forward and 0.6 to the left has length 1, so distance is the true
        // distance. For example, 5.5 gives 4.4 m ahead and 3.3 m aside, about 37 degrees off
        // forward.
        return PlaceP1(tr.position + (tr.forward * 0.8f - tr.right * 0.6f) * distance);
    }

    [Fact]
    public void Human_runs_after_a_target_out_of_range_and_gives_up_past_brokenChaseDistance_or_when_it_is_gone()
    {
        Game.Load("House");
        Game.Frames(1);
        Human human = Game.Find<Human>("Human");
        NMA_Walker walker = human.GetComponent<NMA_Walker>();
        FaceAnimator face = human.GetComponent<FaceAnimator>();
        Player player = BeforeHumanAtTv(human, 5.5f);
        // At 5.5 m the human runs at the player without shooting. A noise made mid-chase does not
        // divert it, and the first shot comes from 3 to 3.75 m.
        Until(() => walker.targetPoint == player.transform.position && !walker.DestinationIsReached(), 2);
        Assert.DoesNotContain("human-shot", Game.sounds);
        Vector3 noise = human.transform.position + Vector3.left * 4;
        Pooler.Instance.CreateEffect(Game.Find<DynamicObstacle>("Chair").noisePrefab.gameObject, noise, null, 5);
        Until(() => Game.sounds.Contains("human-shot"), 2);
        Assert.InRange(Vector3.Distance(human.transform.position, player.transform.position), 3, 3.75f);
        Game.Seconds(0.6f);
        Assert.Equal(player.transform.position, walker.targetPoint);
        Assert.Equal(FaceAnimator.EyeExpressions.Angry, face.eye);
        // The second shot, taking health below 0.75, also comes from 3 to 3.75 m.
        Until(() => player.health < 0.75f, 1.5f);
        Assert.InRange(Vector3.Distance(human.transform.position, player.transform.position), 3, 3.75f);

        // Sending the player far away ends the chase: default eyes, and the passive gun shown
        // again in place of the active one.
        PlaceP1(new Vector3(10, 0, -12));
        Until(() => face.eye == FaceAnimator.EyeExpressions.Default, 2);
        Assert.False(human.activeGun.gameObject.activeSelf);
        Assert.True(human.passiveGun.gameObject.activeSelf);

        player = BeforeHumanAtTv(human, 4);
        // At 4 m it turns angry within 1 s. Disabling the player's AlertTarget calms it within
        // another second and hides the active gun.
        Until(() => face.eye == FaceAnimator.EyeExpressions.Angry, 1);
        player.GetComponent<AlertTarget>().enabled = false;
        Until(() => face.eye == FaceAnimator.EyeExpressions.Default, 1);
        Assert.False(human.activeGun.gameObject.activeSelf);

        // Disabled while it runs after the target, and caged (disabled) mid-chase and let go.
        PlaceP1(new Vector3(10, 0, -12)).GetComponent<AlertTarget>().enabled = true;
        Game.Seconds(0.5f);
        player = BeforeHumanAtTv(human, 5.5f);
        Until(() => walker.targetPoint == player.transform.position && !walker.DestinationIsReached(), 2);
        // Disabling the target during the run-up also ends the chase.
        player.GetComponent<AlertTarget>().enabled = false;
        Until(() => face.eye == FaceAnimator.EyeExpressions.Default, 1);
        PlaceP1(new Vector3(10, 0, -12)).GetComponent<AlertTarget>().enabled = true;
        Game.Seconds(0.5f);
        player = BeforeHumanAtTv(human, 4);
        Until(() => face.eye == FaceAnimator.EyeExpressions.Angry, 1);
        // The human is switched off for two frames mid-chase. Right after it is switched on again
        // the active gun is hidden, and with the player still in view it must turn angry again.
        human.enabled = false;
        Game.Frames(2);
        human.enabled = true;
        Assert.False(human.activeGun.gameObject.activeSelf);
        Until(() => face.eye == FaceAnimator.EyeExpressions.Angry, 5);
    }

    [Fact]
    public void Job18_Parrot_watches_and_sleeps_in_its_cage_squawks_at_players_and_flees_once_freed()
    {
        Game.Load("House");
        Game.Frames(1);
        Parrot parrot = Game.Find<Parrot>("Parrot");
        Transform tr = parrot.transform;
        Vector3 start = tr.forward;
        // In its cage the parrot turns, facing more than 179 degrees from its start when it falls
        // asleep 40 to 45 s in. Sleep lasts about 20 s with the detector off, and no parrot- sound
        // other than parrot-1 plays in that time.
        Assert.InRange(Until(() => parrot.sleepFX.activeSelf, 50), 40, 45);
        Assert.True(Vector3.Angle(start, tr.forward) > 179);
        Assert.False(parrot.alertDetector.gameObject.activeSelf);
        Assert.InRange(Until(() => !parrot.sleepFX.activeSelf, 21), 19.9f, 20.1f);
        Assert.DoesNotContain(Game.sounds, s => s.StartsWith("parrot-") && s != "parrot-1");

        // With the player 4 m away and 30 degrees off its forward, the parrot's noise turns on and
        // it turns to within 1 degree of the player. Two or three more parrot- sounds follow in
        // the next 2 s.
        Player player = PlaceP1(tr.position.ToY(0) + Quaternion.Euler(0, 30, 0) * tr.forward.ToY(0) * 4);
        Until(() => parrot.myNoise.gameObject.activeSelf, 1);
        Until(() => Vector3.Angle(tr.forward, (player.transform.position - tr.position).ToY(0)) < 1, 1);
        Assert.Contains(Game.sounds, s => s.StartsWith("parrot-"));
        int calls = Game.sounds.FindAll(s => s.StartsWith("parrot-")).Count;
        Game.Seconds(2);
        Assert.InRange(Game.sounds.FindAll(s => s.StartsWith("parrot-")).Count - calls, 2, 3);
        PlaceP1(new Vector3(15, 0, -15));
        Until(() => !parrot.myNoise.gameObject.activeSelf, 1);

        Transform cage = Game.Find("ParrotCage").transform, wall = Game.Find("Wall").transform;
        Rigidbody body = cage.GetComponent<Rigidbody>();
        // A wall 0.85 m behind stops the cage at 0.4 m/s with the parrot still caged and parented
        // to it. With the wall 0.6 m further and the cage at 2 m/s, the parrot is freed,
        // unparented and at height 0.
        wall.position = cage.position + new Vector3(0, 0, -0.85f);
        body.linearVelocity = new Vector3(0, 0, -0.4f);
        Game.Seconds(1);
        Assert.Equal(Vector3.zero, body.linearVelocity);
        Assert.True(parrot.caged);
        Assert.Same(cage, tr.parent);
        wall.position += new Vector3(0, 0, -0.6f);
        body.linearVelocity = new Vector3(0, 0, -2);
        Until(() => !parrot.caged, 1);
        Assert.Null(tr.parent);
        Assert.Equal(0, tr.position.y);
        var points = new List<Vector3>();
        foreach (Transform point in parrot.hiddenPoints) points.Add(point.position);
        // Freed, its model goes to one of the hidden points. A player alert then sends it to a
        // different one.
        Until(() => points.Contains(parrot.model.transform.position), 6);
        Vector3 first = parrot.model.transform.position;
        PlaceP1(tr.position + tr.forward * 4);
        Until(() => parrot.myNoise.gameObject.activeSelf, 1);
        PlaceP1(new Vector3(15, 0, -15));
        Until(() => points.Contains(parrot.model.transform.position) && parrot.model.transform.position != first, 6);
    }

    [Fact]
    public void Parrot_once_freed_ignores_alerts_while_it_runs_to_its_hiding_point()
    {
        Game.Load("House");
        Game.Frames(1);
        Parrot parrot = Game.Find<Parrot>("Parrot");
        NMA_Walker walker = parrot.walker;
        Transform cage = Game.Find("ParrotCage").transform;
        // The wall 1.5 m behind and a cage at 2 m/s free the parrot, which sets a hidden point as
        // its target.
        Game.Find("Wall").transform.position = cage.position + Vector3.back * 1.5f;
        cage.GetComponent<Rigidbody>().linearVelocity = Vector3.back * 2;
        Until(() => !parrot.caged, 1);
        Vector3 target = walker.targetPoint;
        Assert.Contains(parrot.hiddenPoints, p => p.position == target);
        Game.Frames(10);
        // An alert 10 frames into that run leaves the target unchanged, and the model still
        // reaches it.
        parrot.alertDetector.alertEvent.Invoke();
        Game.Frames(2);
        Assert.Equal(target, walker.targetPoint);
        Until(() => parrot.model.transform.position == target, 6);
    }

    [Fact]
    public void Job19_View_cone_alerts_once_per_entry_of_a_tagged_enabled_target_in_range_angle_and_sight()
    {
        Game.Load("House");
        Game.Frames(1);
        // The parrot's rotationAngle is set to 0 and the detector's listeners are swapped for a
        // counter, so only this test's placements change the alert count.
        Game.Find<Parrot>("Parrot").rotationAngle = 0;
        AlertDetector detector = Game.Find<AlertDetector>("ParrotDetector");
        detector.alertEvent.RemoveAllListeners();
        int alerts = 0;
        detector.alertEvent.AddListener(() => alerts++);
        Mesh mesh = detector.meshfilter.mesh;
        // 36 indices make 12 triangles. Every vertex is either the apex at the origin or on the 7
        // m range.
        Assert.Equal(36, mesh.triangles.Length);
        Assert.All(mesh.vertices, v => Assert.True(v.magnitude == 0 || Mathf.Abs(v.magnitude - 7) < 0.01f));

        Transform tr = detector.transform;
        Vector3 front = (tr.position + tr.forward * 4).ToY(0);
        AlertTarget target = PlaceP1(front).GetComponent<AlertTarget>();
        Action<Vector3, int, bool> check = (point, expected, seen) =>
        {
            // Places the player, waits 0.6 s, then checks the running alert total and whether the
            // target is currently seen.
            PlaceP1(point);
            Game.Seconds(0.6f);
            Assert.Equal(expected, alerts);
            Assert.Equal(seen, detector.CurrentTargets.Contains(target));
        };
        check(front, 1, true);
        // Staying in view does not alert again. With repeatAlert on, one second raises the total
        // from 1 to 3.
        check(front, 1, true);
        detector.repeatAlert = true;
        Game.Seconds(1);
        Assert.Equal(3, alerts);
        detector.repeatAlert = false;

        Transform wall = Game.Find("Wall").transform;
        Vector3 wallHome = wall.position;
        // A wall 2 m ahead blocks sight, so there is no alert and no target. The fan's blocked
        // edges shorten to between 1 and 3 m.
        wall.position = tr.position + tr.forward * 2;
        check(front, 3, false);
        Assert.Contains(mesh.vertices, v => v.magnitude > 1 && v.magnitude < 3);
        wall.position = wallHome;
        // Each new entry alerts once; out-of-view spots are not seen and do not alert. Back in
        // view gives 4 and behind gives nothing. In front again gives 5, while 7.5 m out (past the
        // 7 m range) gives nothing. 1.5 m ahead gives 6.
        check(front, 4, true);
        check((tr.position - tr.forward * 4).ToY(0), 4, false);
        check(front, 5, true);
        check((tr.position + tr.forward * 7.5f).ToY(0), 5, false);
        check((tr.position + tr.forward * 1.5f).ToY(0), 6, true);
        // A target whose tag is Cat is not seen. Set back to Player, it counts as a new entry (7),
        // and disabled it is not seen.
        target.alertTag = "Cat";
        check(front, 6, false);
        target.alertTag = "Player";
        check(front, 7, true);
        target.enabled = false;
        check(front, 7, false);
    }

    [Fact]
    public void AlertDetector_fan_closes_a_remainder_angle_with_a_narrower_last_triangle()
    {
        Game.Load("House");
        AlertDetector detector = Game.Find<AlertDetector>("ParrotDetector");
        // Angle 95 in 10 degree steps gives 9 full triangles plus a 5 degree one: 10 triangles, 30
        // indices. The outer edges sit 47.5 degrees either side of forward.
        detector.angle = 95;
        Game.Frames(1);
        Vector3[] v = detector.meshfilter.mesh.vertices;
        Assert.Equal(30, detector.meshfilter.mesh.triangles.Length);
        Assert.Equal(47.5f, Vector3.Angle(Vector3.forward, v[1]), 1);
        Assert.Equal(10, Vector3.Angle(v[1], v[2]), 1);
        Assert.Equal(5, Vector3.Angle(v[28], v[29]), 1);
        Assert.Equal(47.5f, Vector3.Angle(Vector3.forward, v[29]), 1);
        Assert.Equal(95, Vector3.Angle(v[1], v[29]), 1);
    }

    [Fact]
    public void Job20_A_fast_chair_hit_makes_a_pooled_noise_that_the_dog_hears_once()
    {
        Game.Load("House");
        Game.Frames(1);
        NoiseDetector ears = Game.Find<NoiseDetector>("DogNoiseDetector");
        ears.alertEvent.RemoveAllListeners();
        int heard = 0;
        ears.alertEvent.AddListener(() => heard++);
        Rigidbody chair = Game.Find<Rigidbody>("Chair");
        Vector3 home = chair.position;
        // Placed at (8, 0.5, 9) and moving 0.9 m/s in z, the chair comes to rest within 1 s with
        // no hit sound and no noise clone.
        chair.transform.position = new Vector3(8, 0.5f, 9);
        chair.linearVelocity = new Vector3(0, 0, 0.9f);
        Game.Seconds(1);
        Assert.Equal(Vector3.zero, chair.linearVelocity);
        Assert.DoesNotContain("chair-hit", Game.sounds);
        Assert.Empty(Active("ChairNoise(Clone)"));

        chair.transform.position = home;
        // The push-chair animation event from the chair's home position must give a hit sound
        // within 3 s. It makes one ChairNoise clone at z 9.75 with a particle system.
        Game.Find("AnimationEvents").SendMessage("OnAnimationEvent", "push-chair");
        Until(() => Game.sounds.Contains("chair-hit"), 3);
        GameObject noise = Assert.Single(Active("ChairNoise(Clone)"));
        Assert.Equal(9.75f, noise.transform.position.z, 2);
        Assert.NotNull(noise.GetComponentInChildren<ParticleSystem>());
        Game.Seconds(1.5f);
        // The dog hears it once and lists its NoiseSource as a target. Once the noise turns off
        // and 0.6 s pass, the list is empty.
        Assert.Equal(1, heard);
        Assert.Contains(noise.GetComponent<NoiseSource>(), ears.CurrentTargets);
        Until(() => !noise.activeSelf, 2);
        Game.Seconds(0.6f);
        Assert.Empty(ears.CurrentTargets);
    }

    [Fact]
    public void NoiseDetector_hears_tagged_sources_within_radius_plus_maxDistance_once_per_entry()
    {
        Game.Load("House");
        Game.Frames(1);
        Dog dog = Game.Find<Dog>("Dog");
        // The dog and its agent are switched off so the ears stay where they are while the noise
        // is moved.
        dog.enabled = false;
        dog.nmAgent.enabled = false;
        NoiseDetector ears = Game.Find<NoiseDetector>("DogNoiseDetector");
        ears.alertEvent.RemoveAllListeners();
        int heard = 0;
        ears.alertEvent.AddListener(() => heard++);
        GameObject noise = Pooler.Instance.CreateEffect(Game.Find<DynamicObstacle>("Chair").noisePrefab.gameObject, Vector3.zero, null, 30);
        NoiseSource source = noise.GetComponent<NoiseSource>();
        Action<float, int> at = (distance, expected) =>
        {
            // Moves the noise that many metres to the left of the ears, waits 0.6 s, and checks
            // the heard count.
            noise.transform.position = ears.transform.position + Vector3.left * distance;
            Game.Seconds(0.6f);
            Assert.Equal(expected, heard);
        };
        // The limit is 10 + 8 = 18 m. At 18.3 m nothing is heard, and at 17.7 m the first entry
        // counts. 10 m is still the same entry, and 18.3 m clears the targets. 1 m counts again
        // and 17.7 m does not.
        at(10 + 8 + 0.3f, 0);
        at(10 + 8 - 0.3f, 1);
        at(10, 1);
        at(10 + 8 + 0.3f, 1);
        Assert.Empty(ears.CurrentTargets);
        at(1, 2);
        at(10 + 8 - 0.3f, 2);
        // With the source's tag set to Dog, neither 19 m nor 5 m is heard.
        source.alertTag = "Dog";
        at(19, 2);
        at(5, 2);
    }

    [Fact]
    public void Job21_Walker_reaches_its_point_pauses_counts_a_stuck_agent_as_arrived_and_turns()
    {
        Game.Load("House");
        Game.Frames(1);
        Cat cat = Game.Find<Cat>("Cat");
        // The cat's own routine is off, so only direct walker calls move it.
        cat.enabled = false;
        Transform tr = cat.transform;
        NMA_Walker walker = cat.GetComponent<NMA_Walker>();
        Animator animator = cat.GetComponent<Animator>();
        NavMeshAgent agent = cat.GetComponent<NavMeshAgent>();

        Vector3 goal = tr.position + Vector3.right * 3;
        // A goal 3 m to the right is reached in 0.9 to 1.05 s and within 0.25 m. Arrival clears
        // the movement flag and stops the agent.
        walker.StartMovement(goal);
        Assert.False(walker.DestinationIsReached());
        Assert.True(animator.GetBool("movement"));
        Assert.InRange(Until(walker.DestinationIsReached, 2), 0.9f, 1.05f);
        Assert.True(Vector3.Distance(goal, tr.position) <= 0.25f);
        Assert.False(animator.GetBool("movement"));
        Assert.True(agent.isStopped);

        walker.StartMovement(tr.position + Vector3.forward * 3);
        Game.Frames(10);
        // PauseMovement holds the cat still for 30 frames and is not counted as arrival.
        walker.PauseMovement();
        Vector3 paused = tr.position;
        Game.Frames(30);
        Assert.Equal(paused, tr.position);
        Assert.False(walker.DestinationIsReached());

        // With speed 0 the agent cannot move, and the walker counts it as arrived after 0.1 to
        // 0.15 s.
        agent.speed = 0;
        walker.StartMovement(tr.position + Vector3.forward * 3);
        Assert.InRange(Until(walker.DestinationIsReached, 1), 0.1f, 0.15f);

        // Turning ignores height: a point 1 m right and 5 m up gives a forward facing right, and
        // (0, 3, -1) gives back.
        walker.LookAtPoint(tr.position + new Vector3(1, 5, 0));
        Near(Vector3.right, tr.forward);
        walker.LookAtVector(new Vector3(0, 3, -1));
        Near(Vector3.back, tr.forward);
    }

    [Fact]
    public void NMA_Walker_counts_a_still_agent_as_stuck_only_with_checkStuck_and_not_while_paused()
    {
        Game.Load("House");
        Game.Frames(1);
        Cat cat = Game.Find<Cat>("Cat");
        cat.enabled = false;
        NMA_Walker walker = cat.GetComponent<NMA_Walker>();
        NavMeshAgent agent = cat.GetComponent<NavMeshAgent>();
        agent.speed = 0;
        // With checkStuck off, a still agent is not arrived after 1 s. With it on but isStopped
        // set, still not. Once resumed, it counts as arrived within 0.2 s.
        walker.checkStuck = false;
        walker.StartMovement(cat.transform.position + Vector3.left * 2);
        Game.Seconds(1);
        Assert.False(walker.DestinationIsReached());
        walker.checkStuck = true;
        agent.isStopped = true;
        Game.Seconds(1);
        Assert.False(walker.DestinationIsReached());
        agent.isStopped = false;
        Until(walker.DestinationIsReached, 0.2f);
    }

    [Fact]
    public void Job22_IK_goals_follow_their_targets_each_pass_and_an_empty_list_disables_the_controller()
    {
        Game.Load("House");
        Game.Frames(1);
        Human human = Game.Find<Human>("Human");
        IK_Controller ik = human.ikController;
        Animator animator = ik.animator;
        Transform hips = Game.Find("HumanHips").transform, head = Game.Find("HumanHead").transform;
        // At start the left hand's IK position is the passive gun's leftHandPoint, and the right
        // hand has weight 1.
        Assert.Equal(human.passiveGun.leftHandPoint.position, animator.GetIKPosition(AvatarIKGoal.LeftHand));
        Assert.Equal(1, animator.GetIKPositionWeight(AvatarIKGoal.RightHand));

        // UpdateIKGoal gives back the entry for a goal in the list, or null for one that is not
        // (RightFoot), which keeps weight 0. The new targets apply on the next pass.
        IKData left = ik.UpdateIKGoal(AvatarIKGoal.LeftHand, head, hips, 0.5f);
        Assert.Null(ik.UpdateIKGoal(AvatarIKGoal.RightFoot, head, hips, 1));
        Game.Frames(1);
        Assert.Equal(head.position, animator.GetIKPosition(AvatarIKGoal.LeftHand));
        Assert.Equal(hips.rotation, animator.GetIKRotation(AvatarIKGoal.LeftHand));
        Assert.Equal(0.5f, animator.GetIKPositionWeight(AvatarIKGoal.LeftHand));
        Assert.Equal(0, animator.GetIKPositionWeight(AvatarIKGoal.RightFoot));

        // A goal added without a rotation target gets rotation weight 0.
        IKData foot = ik.AddIKGoal(AvatarIKGoal.LeftFoot, hips, null, 1);
        Game.Frames(1);
        Assert.Equal(hips.position, animator.GetIKPosition(AvatarIKGoal.LeftFoot));
        Assert.Equal(1, animator.GetIKPositionWeight(AvatarIKGoal.LeftFoot));
        Assert.Equal(0, animator.GetIKRotationWeight(AvatarIKGoal.LeftFoot));
        // After RemoveIKGoal, the foot's IK position stays at its last value while the hips move
        // on, and the controller stays enabled.
        ik.RemoveIKGoal(foot);
        Vector3 last = hips.position;
        Game.Frames(10);
        Assert.NotEqual(last, hips.position);
        Assert.Equal(last, animator.GetIKPosition(AvatarIKGoal.LeftFoot));
        Assert.True(ik.enabled);

        // Removing the last two goals disables the controller. Enabling it with an empty list is
        // undone after one frame, and AddIKGoal re-enables it.
        ik.RemoveIKGoal(left);
        ik.RemoveIKGoal(ik.UpdateIKGoal(AvatarIKGoal.RightHand, head, head, 1));
        Assert.False(ik.enabled);
        ik.enabled = true;
        Game.Frames(1);
        Assert.False(ik.enabled);
        ik.AddIKGoal(foot);
        Assert.True(ik.enabled);
        Game.Frames(1);
        Assert.Equal(hips.position, animator.GetIKPosition(AvatarIKGoal.LeftFoot));
    }

    [Fact]
    public void Job23_Pool_reuses_freed_objects_grows_past_its_size_and_turns_effects_off_in_ticks()
    {
        Game.Load("House");
        Game.Frames(1);
        Pooler pooler = Game.Find<Pooler>("Pooler");
        // With DefaultMaxSize 2, the third object goes into a second holder named
        // Pool_AnimalBloodFX_ and a suffix. A deactivated object is handed out again and
        // reactivated.
        pooler.DefaultMaxSize = 2;
        GameObject prefab = Game.Find("AnimalBloodFX");
        PoolingObject a = pooler.GetObject(prefab), b = pooler.GetObject(prefab), c = pooler.GetObject(prefab);
        Assert.Same(a.transform.parent, b.transform.parent);
        Assert.NotSame(a.transform.parent, c.transform.parent);
        Assert.StartsWith("Pool_AnimalBloodFX_", c.transform.parent.name);
        b.gameObject.SetActive(false);
        Assert.Same(b, pooler.GetObject(prefab));
        Assert.True(b.gameObject.activeSelf);

        Transform bone = Game.Find("CatHead").transform;
        // Euler(0, 90, 0) turns forward to the right. The effect keeps the given world position
        // under the bone. Its particles stop after 0.9 to 1.25 s, the object turns off 0.55 to
        // 0.65 s after that, and it moves back under the pool holder.
        GameObject fx = pooler.CreateEffect(prefab, new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0), bone, 1);
        Assert.Same(bone, fx.transform.parent);
        Near(new Vector3(1, 2, 3), fx.transform.position);
        Near(Vector3.right, fx.transform.forward);
        ParticleSystem particles = fx.GetComponent<ParticleSystem>();
        Assert.True(particles.isPlaying);
        Assert.InRange(Until(() => !particles.isPlaying, 2), 0.9f, 1.25f);
        Assert.True(fx.activeSelf);
        Assert.InRange(Until(() => !fx.activeSelf, 1), 0.55f, 0.65f);
        Assert.Same(c.transform.parent, fx.transform.parent);

        // Its bone put away and back while it runs: freed once at its end, handed to no one before.
        Assert.Same(fx, pooler.CreateEffect(prefab, bone.position, bone, 1));
        // Toggling the bone mid-run must neither end the effect early nor hand it out again. Once
        // it ends it is handed out once; the next request gets another object because it is active
        // again.
        bone.gameObject.SetActive(false);
        bone.gameObject.SetActive(true);
        Until(() => !fx.activeSelf, 3);
        Assert.Same(fx, pooler.GetObject(prefab).gameObject);
        Assert.NotSame(fx, pooler.GetObject(prefab).gameObject);
        // Turned off by hand and reused, the effect is then not handed out while its bone is
        // toggled during the run.
        fx.SetActive(false);
        Assert.Same(fx, pooler.CreateEffect(prefab, bone.position, bone, 1));
        bone.gameObject.SetActive(false);
        bone.gameObject.SetActive(true);
        Assert.NotSame(fx, pooler.GetObject(prefab).gameObject);
    }
}
