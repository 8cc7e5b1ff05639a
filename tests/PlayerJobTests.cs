/*
 * Play-level tests that drive the game through Game: each one loads a scene fresh, moves
 * characters with Place, sets or presses input actions, advances frames or seconds (60 frames per
 * second), then checks components, active objects and the clip names Game recorded since the load.
 * EngineLoop.Objects and EngineLoop.All also return inactive pooled objects, so the lookups here
 * keep only active ones. Steps depend on order: Sprint is pressed and a frame or two run before
 * Attack, since the tests expect an attack to start only while Sprint is held.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class PlayerJobTests
{
    /// <summary>
    /// Player numbers are 1-based, matching the object names Player1, Player2 and so on.
    /// </summary>
    static Player P(int i)
    {
        return Game.Find<Player>("Player" + i);
    }

    /// <summary>
    /// Setting the transform alone would leave a NavMeshAgent's own position behind, and the agent
    /// could pull the object back on its next update, so the agent is warped to the same point.
    /// </summary>
    static void Place(Component c, Vector3 position)
    {
        c.transform.position = position;
        NavMeshAgent agent = c.GetComponent<NavMeshAgent>();
        if (agent != null) agent.Warp(position);
    }

    /// <summary>Puts the player at the rack and presses Interact there.</summary>
    static void AtRack(Player p, string rack)
    {
        // The frame after Place lets the new position take effect before Interact is held for one
        // frame and released for another.
        Place(p, Game.Find(rack).transform.position);
        Game.Frames(1);
        Game.Tap("Interact");
    }

    /// <summary>
    /// Counts plays started since the last Load, one entry per play, so a looping clip that keeps
    /// sounding still counts once.
    /// </summary>
    static int Count(string clip)
    {
        return Game.sounds.FindAll(s => s == clip).Count;
    }

    /// <summary>
    /// Unlike Count, this asks whether some AudioSource is sounding the clip right now, which shows
    /// whether a held sound has stopped.
    /// </summary>
    static bool Playing(string clip)
    {
        return EngineLoop.All<AudioSource>().Exists(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    }

    /// <summary>
    /// Pooled copies keep Unity's "(Clone)" suffix, so callers pass names such as
    /// "BulletDecal(Clone)"; inactive copies waiting in the pool are left out.
    /// </summary>
    static List<GameObject> Active(string name)
    {
        var list = new List<GameObject>();
        foreach (GameObject go in EngineLoop.Objects)
        {
            if (go.name == name && go.activeInHierarchy) list.Add(go);
        }
        return list;
    }

    /// <summary>
    /// Returns null when every pooled bullet is inactive, which the tests use to tell that a shot
    /// has ended.
    /// </summary>
    static Bullet FlyingBullet()
    {
        return EngineLoop.All<Bullet>().Find(b => b.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// The distance must be strictly below the tolerance, 0.01 by default.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " but was " + actual);
    }

    /// <summary>
    /// From 2 players, one AddPlayer gives 3 and three more stop at 4; five RemovePlayer calls stop
    /// at 1. Figure i is expected to be shown exactly when i is at most the count.
    /// </summary>
    [Fact]
    public void Job01_Player_count_on_the_start_screen_shows_figures_1_to_N_within_1_to_4()
    {
        Game.Load("StartScene", 2);
        Game.Frames(1);
        var screen = Game.Find("StartScreen");
        // Reads the four figures in order, so index 0 is PlayerFigure1.
        bool[] Shown() => new[] { 1, 2, 3, 4 }.Select(i => Game.Find("PlayerFigure" + i).activeSelf).ToArray();

        Assert.Equal(new[] { true, true, false, false }, Shown());
        screen.SendMessage("AddPlayer");
        Assert.Equal(3, LevelManager.playersCount);
        Assert.Equal(new[] { true, true, true, false }, Shown());
        for (int i = 0; i < 3; i++) screen.SendMessage("AddPlayer");
        Assert.Equal(4, LevelManager.playersCount);
        Assert.Equal(new[] { true, true, true, true }, Shown());
        for (int i = 0; i < 5; i++) screen.SendMessage("RemovePlayer");
        Assert.Equal(1, LevelManager.playersCount);
        Assert.Equal(new[] { true, false, false, false }, Shown());
    }

    /// <summary>
    /// With 3 players chosen, House must enable only the Players3 root, make it the current players
    /// system and give control to Player1 alone.
    /// </summary>
    [Fact]
    public void Job02_Start_game_loads_House_with_only_the_matching_variant_and_its_first_player_in_control()
    {
        Game.Load("StartScene", 3);
        Game.Frames(1);
        Game.Find("StartScreen").SendMessage("StartGame");
        Game.Frames(2);

        Assert.Equal("House", EngineLoop.activeScene);
        // Exactly one of the four roots, the one whose number equals the chosen count, is expected
        // to be active.
        for (int count = 1; count <= 4; count++)
        {
            Assert.Equal(count == 3, Game.Find("Players" + count).activeSelf);
        }
        LevelManager level = LevelManager.main;
        Assert.Same(Game.Find<PlayersSystem>("Players3"), level.currentPlayersSystem);
        Assert.Same(P(1), level.currentPlayer);
        Assert.Equal(new[] { true, false, false }, new[] { P(1).activeControl, P(2).activeControl, P(3).activeControl });
    }

    /// <summary>
    /// Exit in House goes back to StartScene without asking to quit; only the ExitGame message sets
    /// quitRequested.
    /// </summary>
    [Fact]
    public void Job03_Leave_Exit_in_House_loads_StartScene_and_ExitGame_quits()
    {
        Game.Load("House");
        Game.Frames(1);
        Game.Tap("Exit");

        Assert.Equal("StartScene", EngineLoop.activeScene);
        Assert.NotNull(Game.Find("StartScreen"));
        Assert.False(EngineLoop.quitRequested);
        Game.Find("StartScreen").SendMessage("ExitGame");
        Assert.True(EngineLoop.quitRequested);
    }

    /// <summary>
    /// With 3 players, Next held for 12 frames moves control one step only, from Player1 to
    /// Player2. Previous then goes from 2 to 1 and wraps from 1 to 3, and Next wraps from 3 back to
    /// 1.
    /// </summary>
    [Fact]
    public void Job04_Switch_player_moves_control_next_and_previous_wraps_and_holding_switches_once()
    {
        Game.Load("House", 3);
        Game.Frames(1);
        bool[] Control() => new[] { P(1).activeControl, P(2).activeControl, P(3).activeControl };

        Game.Action("Next").Press();
        Game.Frames(12);
        Assert.Equal(new[] { false, true, false }, Control());
        Assert.Same(P(2), LevelManager.main.currentPlayer);
        Game.Action("Next").Release();
        Game.Frames(1);

        Game.Tap("Previous");
        Assert.Equal(new[] { true, false, false }, Control());
        Game.Tap("Previous");
        Assert.Equal(new[] { false, false, true }, Control());
        Game.Tap("Next");
        Assert.Equal(new[] { true, false, false }, Control());
        Assert.Same(P(1), LevelManager.main.currentPlayer);
    }

    /// <summary>
    /// Half a second of full stick must carry the player more than 1.5 units. Full stick sets
    /// blend_movement to 1 and a half-deflected stick sets it to 0. Player1Follower has to keep the
    /// player's position.
    /// </summary>
    [Fact]
    public void Job05_Walk_and_run_turns_and_moves_relative_to_the_camera()
    {
        Game.Load("House");
        Game.Frames(1);
        Player p = P(1);
        Animator animator = p.GetComponent<Animator>();
        Transform follower = Game.Find("Player1Follower").transform;
        Vector3 start = p.transform.position;

        Game.Action("Move").SetValue(new Vector2(0, 1));
        Game.Frames(30);
        Assert.True(p.transform.position.z > start.z + 1.5f, "before the camera turns, stick up walks +Z");
        Game.Action("Move").SetValue(Vector2.zero);
        // 180 idle frames; the next assertion's message states that the camera has turned around
        // by then, so the same stick direction walks the opposite way.
        Game.Seconds(3);

        start = p.transform.position;
        Game.Action("Move").SetValue(new Vector2(0, 1));
        Game.Frames(30);
        Assert.True(p.transform.position.z < start.z - 1.5f, "after the camera turns, stick up walks -Z");
        Assert.True(p.transform.forward.z < -0.99f);
        Assert.True(animator.GetBool("movement"));
        Assert.Equal(1f, animator.GetFloat("blend_movement"));
        Near(p.transform.position, follower.position);

        start = p.transform.position;
        // Magnitude 0.5 is the walking case: blend_movement is expected to be 0, not 1.
        Game.Action("Move").SetValue(new Vector2(0.5f, 0));
        Game.Frames(30);
        Assert.True(p.transform.position.x < start.x - 1.5f, "stick right walks to the camera's right (-X)");
        Assert.True(p.transform.forward.x < -0.99f);
        Assert.Equal(0f, animator.GetFloat("blend_movement"));
        Near(p.transform.position, follower.position);

        Game.Action("Move").SetValue(Vector2.zero);
        Game.Frames(1);
        Assert.False(animator.GetBool("movement"));
    }

    /// <summary>
    /// Sprint enters aim mode on the very frame it is pressed. Look input is expected to leave the
    /// aim point unchanged for ten frames while the camera has not reached the aim camera, and to
    /// have turned it after thirty more.
    /// </summary>
    [Fact]
    public void Job06_Aim_switches_cameras_and_Look_turns_the_aim_point_once_the_camera_reaches_the_aim_camera()
    {
        Game.Load("House");
        Game.Seconds(3.2f);
        Player p = P(1);
        PlayerCamera cam = p.myCamera;
        AtRack(p, "AlienGunRack");

        Game.Action("Look").SetValue(new Vector2(100, 0));
        Game.Action("Sprint").Press();
        Game.Frames(1);
        Assert.True(cam.AimMode);
        Assert.False(cam.orbitalFollow.gameObject.activeSelf);
        Assert.True(cam.aimCamera.activeSelf);
        Assert.True(cam.aimCanvas.activeSelf);

        // Unity's Quaternion == is an approximate comparison, so small drift would still count as
        // unchanged.
        Quaternion locked = cam.aimPoint.rotation;
        Game.Frames(10);
        Assert.True(cam.aimPoint.rotation == locked, "Look is ignored while the camera blends to the aim camera");
        Assert.True(cam.camera.transform.position != cam.aimCamera.transform.position);
        Game.Frames(30);
        Assert.False(cam.aimPoint.rotation == locked);

        Game.Action("Sprint").Release();
        Game.Frames(1);
        Assert.False(cam.AimMode);
        Assert.True(cam.orbitalFollow.gameObject.activeSelf);
        Assert.False(cam.aimCamera.activeSelf);
        Assert.False(cam.aimCanvas.activeSelf);
    }

    /// <summary>
    /// Interact at a rack takes the rack's weapon when the player's hands are empty, trades it when
    /// both hold one, and leaves the player's weapon on an empty rack. A weapon on a rack shows its
    /// preview model under the rack's previewPoint; a carried one shows its combat model under the
    /// player.
    /// </summary>
    [Fact]
    public void Job07_Weapon_racks_take_swap_and_leave_weapons_and_switch_models()
    {
        Game.Load("House", 2);
        Game.Frames(1);
        Player p = P(1);
        var gun = Game.Find<AlienGun>("AlienGun");
        var magnet = Game.Find<Magnet>("Magnet");
        var gunRack = Game.Find<WeaponHolder>("AlienGunRack");
        var magnetRack = Game.Find<WeaponHolder>("MagnetRack");

        AtRack(p, "AlienGunRack");
        Assert.Same(gun, p.weapon);
        Assert.Null(gunRack.myWeapon);
        Assert.Same(p.transform, gun.transform.parent);
        Assert.True(gun.combatModel.activeSelf);
        Assert.False(gun.previewModel.activeSelf);
        Assert.Contains("weapon_setup", Game.sounds);

        // Interact is held here for ten frames, yet only one exchange is expected; a second one
        // would hand the gun back.
        Place(p, magnetRack.transform.position);
        Game.Frames(1);
        Game.Action("Interact").Press();
        Game.Frames(10);
        Game.Action("Interact").Release();
        Game.Frames(1);
        Assert.Same(magnet, p.weapon);
        Assert.Same(gun, magnetRack.myWeapon);
        Assert.Same(magnetRack.previewPoint, gun.transform.parent);
        Assert.False(gun.combatModel.activeSelf);
        Assert.True(gun.previewModel.activeSelf);
        Assert.True(magnet.combatModel.activeSelf);

        // The gun rack was emptied by the first pickup, so the magnet is left there and the player
        // ends up empty-handed.
        AtRack(p, "AlienGunRack");
        Assert.Null(p.weapon);
        Assert.Same(magnet, gunRack.myWeapon);
        Assert.Same(gunRack.previewPoint, magnet.transform.parent);
        Assert.True(magnet.previewModel.activeSelf);
        Assert.False(magnet.combatModel.activeSelf);

        // Player1 takes the spherizator, control moves to Player2, and Player2 picks up the magnet
        // left on the gun rack while Player1 keeps the spherizator.
        AtRack(p, "SpherizatorRack");
        Game.Tap("Next");
        AtRack(P(2), "AlienGunRack");
        Assert.Same(magnet, P(2).weapon);
        Assert.IsType<Spherizator>(p.weapon);
    }

    /// <summary>
    /// One Attack tap fires one bullet along +Z, with muzzle particles and an "alien-shot" play. A
    /// second tap two frames later is ignored. The third tap, about 32 frames after the first shot,
    /// fires again, so the cooldown lies between those two gaps.
    /// </summary>
    [Fact]
    public void Job08_Alien_gun_shoots_one_bullet_per_cooldown_that_marks_and_pushes_a_surface()
    {
        Game.Load("House");
        Game.Frames(1);
        Player p = P(1);
        AtRack(p, "AlienGunRack");
        Gun gun = Game.Find<Gun>("AlienGunBarrel");
        Rigidbody crate = Game.Find<Rigidbody>("TargetCrate");

        Game.Action("Sprint").Press();
        Game.Frames(1);
        Game.Tap("Attack");
        Bullet bullet = FlyingBullet();
        Assert.NotNull(bullet);
        Assert.True(gun.muzzleShootPS.isPlaying);
        Assert.Equal(1, Count("alien-shot"));
        Near(Vector3.forward, bullet.vector);
        Game.Tap("Attack");
        Assert.Equal(1, Count("alien-shot"));

        // Within 12 frames the bullet has hit the crate, gone inactive, pushed the crate along +Z
        // and left a decal and a hit effect parented to it.
        Game.Seconds(0.2f);
        Assert.False(bullet.gameObject.activeSelf);
        Assert.True(crate.linearVelocity.z > 0, "the hit pushes the crate away");
        Assert.Contains(Active("BulletDecal(Clone)"), d => d.transform.parent == crate.transform);
        Assert.Contains(Active("BulletHitFX(Clone)"), d => d.transform.parent == crate.transform);

        Game.Seconds(0.3f);
        Game.Tap("Attack");
        Assert.Equal(2, Count("alien-shot"));
    }

    /// <summary>
    /// Attack pulls the crate and Attack1 pushes it, each with the beam and the "magnet" sound. The
    /// attack lasts while its own button is held, even after Sprint is released, so two attacks
    /// give exactly two plays.
    /// </summary>
    [Fact]
    public void Job09_Magnet_pulls_with_Attack_pushes_with_Attack1_and_its_beam_and_sound_follow_the_attack()
    {
        Game.Load("House");
        Game.Frames(1);
        Player p = P(1);
        AtRack(p, "MagnetRack");
        var magnet = Game.Find<Magnet>("Magnet");
        Rigidbody crate = Game.Find<Rigidbody>("TargetCrate");
        crate.transform.position = new Vector3(-5.75f, 0.6f, -4);

        Game.Action("Sprint").Press();
        Game.Frames(2);
        Game.Action("Attack").Press();
        Game.Frames(10);
        Assert.True(crate.linearVelocity.z < 0, "Attack pulls toward the gun");
        Assert.Same(crate, magnet.currentTarget);
        Assert.True(Playing("magnet"));
        // The beam's z scale must be 1 plus this gap: the crate's z less 0.6, minus the muzzle's
        // z.
        float reach = crate.position.z - 0.6f - magnet.muzzle.position.z;
        // xUnit rounds both values to 2 decimal places before comparing.
        Assert.Equal(1 + reach, magnet.magnetRay.transform.localScale.z, 2);
        Game.Action("Sprint").Release();
        Game.Frames(1);
        Assert.True(Playing("magnet"), "the attack lasts while its button is held");
        Game.Action("Attack").Release();
        Game.Frames(1);
        Assert.False(Playing("magnet"));
        Assert.False(magnet.magnetRay.gameObject.activeSelf);

        // Clearing the pull's leftover velocity lets the next check see the push's own sign.
        crate.linearVelocity = Vector3.zero;
        Game.Action("Sprint").Press();
        Game.Frames(2);
        Game.Action("Attack1").Press();
        Game.Frames(10);
        Assert.True(crate.linearVelocity.z > 0, "Attack1 pushes away from the gun");
        Assert.True(Playing("magnet"));
        Game.Action("Attack1").Release();
        Game.Action("Sprint").Release();
        Game.Frames(1);
        Assert.False(Playing("magnet"));
        Assert.Equal(2, Count("magnet"));
    }

    /// <summary>
    /// Player2 stands in the beam path at (0.25, 0, -5) while Player1 holds Attack. After 2 s the
    /// widget is expected to read 45 to 50 percent. The cage has to close between 3.9 s and 4.1 s,
    /// and to release the player 10.1 s after Attack and Sprint are let go.
    /// </summary>
    [Fact]
    public void Job10_Spherizator_charges_a_character_cages_it_past_gravityMass_and_releases_it_after_lifeTimeSec()
    {
        Game.Load("House", 2);
        Game.Frames(1);
        Player p = P(1), target = P(2);
        AtRack(p, "SpherizatorRack");
        var spherizator = Game.Find<Spherizator>("Spherizator");
        Place(target, new Vector3(0.25f, 0, -5));

        Game.Action("Sprint").Press();
        Game.Frames(2);
        Game.Action("Attack").Press();
        Game.Seconds(2);
        Assert.True(spherizator.progressWidget.gameObject.activeSelf);
        // The widget text ends with a percent sign, which is trimmed off before parsing.
        int percent = int.Parse(spherizator.progressWidget.messageTMP.text.TrimEnd('%'));
        Assert.InRange(percent, 45, 50);

        Game.Seconds(1.9f);
        // Per the message, 3.9 s × 0.25 = 0.975 is still short of 1, while 4.1 s × 0.25 = 1.025
        // passes it.
        Assert.True(target.enabled, "not yet: timer x 0.25 is still below gravityMass 1");
        Game.Seconds(0.2f);
        Assert.False(target.enabled);
        SphereCage cage = target.transform.parent.GetComponent<SphereCage>();
        Assert.Same(target, cage.character);
        Assert.False(target.GetComponent<NavMeshAgent>().enabled);
        Assert.False(spherizator.progressWidget.gameObject.activeSelf);
        Near(Vector3.one * 2, cage.transform.localScale);

        Game.Action("Attack").Release();
        Game.Action("Sprint").Release();
        Game.Seconds(10.1f);
        Assert.Null(target.transform.parent);
        Assert.True(target.enabled);
        Assert.False(cage.gameObject.activeSelf);
        Game.Tap("Next");
        Vector3 released = target.transform.position;
        Game.Action("Move").SetValue(new Vector2(0, 1));
        Game.Frames(10);
        Assert.True(target.transform.position != released, "the released player walks");
    }

    /// <summary>
    /// Jump on PortalA moves the controlled player and the camera follower to PortalB and plays
    /// "portal". PortalB's collider must be off 27 frames after the jump and back on by 37, which
    /// brackets the 30 frames of half a second.
    /// </summary>
    [Fact]
    public void Job11_Portal_moves_the_controlled_player_and_turns_the_exit_collider_off_for_half_a_second()
    {
        Game.Load("House");
        Game.Frames(1);
        Player p = P(1);
        var exit = Game.Find<Portal>("PortalB");
        Place(p, Game.Find("PortalA").transform.position);
        Game.Frames(1);

        Game.Tap("Jump");
        Near(exit.transform.position, p.transform.position);
        Near(exit.transform.position, p.myCamera.follower.position);
        Assert.Contains("portal", Game.sounds);
        Assert.False(exit.collider.enabled);
        Game.Frames(25);
        Assert.False(exit.collider.enabled);
        Game.Frames(10);
        Assert.True(exit.collider.enabled);
        // Thirty more frames at PortalB with no new press must leave the player where it arrived.
        Game.Frames(30);
        Near(exit.transform.position, p.transform.position);

        Vector3 entry = Game.Find("PortalA").transform.position;
        // Jump held for 45 frames on PortalB must carry the player back to PortalA once and no
        // further.
        Game.Action("Jump").Press();
        Game.Frames(45);
        Game.Action("Jump").Release();
        Near(entry, p.transform.position);
        Game.Frames(1);
        // The last steps press Jump, move the player off to (0, 0, -12), release it there, then
        // put the player back on PortalA with no press; the player is expected to stay at the
        // entry.
        Game.Action("Jump").Press();
        Game.Frames(1);
        Place(p, new Vector3(0, 0, -12));
        Game.Action("Jump").Release();
        Game.Frames(2);
        Place(p, entry);
        Game.Frames(2);
        Near(entry, p.transform.position);
    }

    /// <summary>
    /// Walking down the stick for a second reaches the help zone. After 0.3 s the widget is shown
    /// at full scale with PlayerHelp's message, facing along the camera's forward. Walking back out
    /// hides it and shrinks it to zero.
    /// </summary>
    [Fact]
    public void Job12_Help_zone_shows_the_message_facing_the_camera_and_hides_it_on_leaving()
    {
        Game.Load("House");
        Game.Frames(1);
        Player p = P(1);
        UI_HelpWidget help = p.help;
        string message = Game.Find<PlayerHelp>("PlayerHelp").message;

        Game.Action("Move").SetValue(new Vector2(0, -1));
        Game.Seconds(1);
        Game.Action("Move").SetValue(Vector2.zero);
        Game.Seconds(0.3f);
        Assert.True(help.root.gameObject.activeSelf);
        Assert.Equal(message, help.messageTMP.text);
        Near(Vector3.one, help.root.localScale);
        Near(p.myCamera.camera.transform.forward, help.root.forward);
        // With its camera reference cleared, the widget is expected to find the camera tagged
        // MainCamera and turn back from a deliberate 90° rotation within one frame.
        help.myCamera = null;
        p.myCamera.camera.gameObject.tag = "MainCamera";
        help.root.rotation = Quaternion.Euler(0, 90, 0);
        Game.Frames(1);
        Near(p.myCamera.camera.transform.forward, help.root.forward);

        Game.Action("Move").SetValue(new Vector2(0, 1));
        Game.Seconds(1);
        Game.Action("Move").SetValue(Vector2.zero);
        Game.Seconds(0.3f);
        Assert.False(help.root.gameObject.activeSelf);
        Near(Vector3.zero, help.root.localScale);
    }

    /// <summary>
    /// "lamp-off" must hide the lamp without a "click" play, "lamp-on" must show it and play
    /// "click", and OnStep must play some clip whose name starts with "step-".
    /// </summary>
    [Fact]
    public void Job13_Animation_events_run_every_matching_entry_and_OnStep_plays_a_step()
    {
        Game.Load("House");
        Game.Frames(1);
        var events = Game.Find("AnimationEvents");

        events.SendMessage("OnAnimationEvent", "lamp-off");
        Assert.False(Game.Find("Lamp").activeSelf);
        Assert.DoesNotContain("click", Game.sounds);
        events.SendMessage("OnAnimationEvent", "lamp-on");
        Assert.True(Game.Find("Lamp").activeSelf);
        Assert.Contains("click", Game.sounds);

        P(1).gameObject.SendMessage("OnStep");
        Assert.Contains(Game.sounds, s => s.StartsWith("step-"));
    }

    /// <summary>
    /// Attack without Sprint does nothing. Sprint added while Attack is held starts one attack over
    /// 30 frames. Movement reaches only the controlled player, and a dead one neither moves nor
    /// aims.
    /// </summary>
    [Fact]
    public void Player_ignores_input_when_unpossessed_or_dead_and_starts_an_attack_once_per_press_with_Sprint()
    {
        Game.Load("House", 2);
        Game.Frames(1);
        Player p = P(1), other = P(2);
        AtRack(p, "MagnetRack");
        var magnet = Game.Find<Magnet>("Magnet");
        Vector3 otherStart = other.transform.position;

        Game.Action("Attack").Press();
        Game.Frames(5);
        Assert.False(magnet.magnetRay.gameObject.activeSelf, "Attack without Sprint does nothing");
        Game.Action("Sprint").Press();
        Game.Frames(30);
        Assert.Equal(1, Count("magnet"));
        Game.Action("Attack").Release();
        Game.Frames(1);
        Assert.False(Playing("magnet"));
        Game.Action("Sprint").Release();
        Game.Frames(1);

        Vector3 start = p.transform.position;
        Game.Action("Move").SetValue(new Vector2(0, 1));
        Game.Frames(10);
        Assert.True(p.transform.position != start);
        Near(otherStart, other.transform.position, 0.0001f);

        // A hit of 1 is expected to kill the player outright.
        p.Hit(1, p.center.position, Vector3.forward);
        Assert.False(p.IsLife);
        start = p.transform.position;
        // Move still holds (0, 1) from earlier, so the unchanged position also shows that movement
        // is ignored once dead.
        Game.Action("Sprint").Press();
        Game.Frames(10);
        Near(start, p.transform.position, 0.0001f);
        Assert.False(p.myCamera.AimMode);
    }

    /// <summary>
    /// Player1 is turned to face -Z, with Player2 at z -10.5 and the crate behind at z -13 on the
    /// ragdoll layer. The first shot must hit the player, leave blood and no decal, and end the
    /// bullet. The second shot must fly past the crate without moving it, still fly after 2.5 s and
    /// end within 0.5 s more.
    /// </summary>
    [Fact]
    public void Bullet_hits_a_character_passes_layers_off_the_mask_and_expires_after_its_lifetime()
    {
        Game.Load("House", 2);
        Game.Frames(1);
        Player p = P(1), target = P(2);
        AtRack(p, "AlienGunRack");
        p.transform.rotation = Quaternion.Euler(0, 180, 0);
        Place(target, new Vector3(-3.25f, 0, -10.5f));
        Rigidbody crate = Game.Find<Rigidbody>("TargetCrate");
        crate.transform.position = new Vector3(-3.25f, 0.6f, -13);
        crate.gameObject.layer = Scenes.RagdollLayer;

        Game.Action("Sprint").Press();
        Game.Frames(2);
        Game.Tap("Attack");
        Game.Seconds(0.3f);
        // Player2 is expected to be at 0.75 health after the hit, compared to 3 decimal places;
        // the second shot must leave it there.
        Assert.Equal(0.75f, target.health, 3);
        Assert.NotEmpty(Active("PlayerBloodSplash(Clone)"));
        Assert.Empty(Active("BulletDecal(Clone)"));
        Assert.Null(FlyingBullet());

        Place(target, new Vector3(10, 0, -15));
        Game.Seconds(0.3f);
        Game.Tap("Attack");
        Bullet bullet = FlyingBullet();
        Game.Seconds(2.5f);
        Assert.True(bullet.gameObject.activeSelf, "the crate off the mask does not stop it");
        Assert.True(bullet.transform.position.z < -50);
        Assert.Equal(Vector3.zero, crate.linearVelocity);
        Game.Seconds(0.5f);
        Assert.False(bullet.gameObject.activeSelf);
        Assert.Equal(0.75f, target.health, 3);
    }

    /// <summary>
    /// A dead Human whose head is in the beam gets caged as a whole: the cage holds the Human and
    /// scales to its radius × 2, the body is disabled and the head part stays enabled.
    /// </summary>
    [Fact]
    public void Spherizator_beam_on_a_dead_characters_head_cages_the_character()
    {
        Game.Load("House");
        Game.Frames(1);
        Player p = P(1);
        AtRack(p, "SpherizatorRack");
        var human = Game.Find<Human>("Human");
        var head = Game.Find<CharacterPart>("HumanHead");
        Game.Seconds(1);
        human.Hit(1, human.center.position, Vector3.forward);
        // Shifts the body by the gap between the wanted point and the head's current position, so
        // the head itself lands at (0.25, 1, -5).
        human.transform.position += new Vector3(0.25f, 1, -5) - head.transform.position;
        human.transform.rotation = Quaternion.Euler(0, 180, 0);

        Game.Action("Sprint").Press();
        Game.Frames(2);
        Game.Action("Attack").Press();
        Game.Seconds(12.2f);
        Assert.Equal(1f, p.health);
        SphereCage cage = human.transform.parent.GetComponent<SphereCage>();
        Assert.Same(human, cage.character);
        Assert.False(human.enabled);
        Assert.True(head.enabled);
        Near(Vector3.one * human.radius * 2, cage.transform.localScale);
    }

    /// <summary>
    /// Nine host command lines, several missing their number or name, must each return true, and
    /// together they must write seven non-empty lines. The first line sends StartGame and "frames
    /// 2" runs, so House is the scene afterwards.
    /// </summary>
    [Fact]
    public void Host_answers_a_command_missing_its_number_or_name_and_reads_on()
    {
        Game.Load("StartScene");
        var output = new System.IO.StringWriter();
        foreach (string line in new[] { "send StartScreen StartGame", "frames 2", "frames", "wait x", "move 1", "press", "release", "send", "send StartScreen" })
        {
            Assert.True(Program.Run(line, output));
        }
        Assert.Equal(7, output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Length);
        Assert.StartsWith("Scene House", Program.Show());
    }

    /// <summary>
    /// Player2 is not controlled, so Jump with it on PortalA moves nothing and plays no sound, and
    /// Player1 standing there without a press stays too. A pooled cage around Player2, placed above
    /// PortalA with autoTeleportSphereCages set on PortalB, must come out at PortalB raised by
    /// Player2's radius. It plays "portal" once, becomes infinityLife, and outlasts lifeTimeSec
    /// with Player2 still inside.
    /// </summary>
    [Fact]
    public void Portal_ignores_an_unpossessed_player_and_sends_a_sphere_cage_through_for_good()
    {
        Game.Load("House", 2);
        Game.Frames(1);
        Player other = P(2);
        Vector3 entry = Game.Find("PortalA").transform.position;
        Vector3 exit = Game.Find("PortalB").transform.position;
        Place(other, entry);
        Game.Frames(1);
        Game.Tap("Jump");
        Game.Frames(2);
        Near(entry, other.transform.position);
        Assert.DoesNotContain("portal", Game.sounds);
        Place(P(1), entry);
        Game.Frames(2);
        Near(entry, P(1).transform.position);

        Place(other, new Vector3(10, 0, -15));
        var spherizator = Game.Find<Spherizator>("Spherizator");
        // Takes a cage from the pool by the spherizator's prefab and wraps Player2 in it directly,
        // without any charging.
        var cage = Pooler.Instance.GetObject(spherizator.sphereSagePrefab.gameObject).GetComponent<SphereCage>();
        cage.SpherizeCharacter(other);
        cage.transform.position = entry + Vector3.up;
        Game.Find<Portal>("PortalB").autoTeleportSphereCages = true;
        Game.Frames(4);
        Near(exit + Vector3.up * other.radius, cage.transform.position);
        Assert.True(cage.infinityLife);
        Assert.Single(Game.sounds.FindAll(sound => sound == "portal"));
        Game.Seconds(cage.lifeTimeSec + 0.5f);
        Assert.True(cage.gameObject.activeSelf);
        Assert.Same(cage.transform, other.transform.parent);
    }
}
