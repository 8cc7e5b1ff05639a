/*
 * Drives two audio systems through loaded scenes, along with a few small scene tools. One is the
 * AudioManager singleton, whose audioPool holds AudioObject copies. The other is
 * AudioManager2.main, whose named audio sets each hold a pool of AudioTemplate objects. Each test
 * loads a scene with Game.Load and advances it with Game.Frames or Game.Seconds. Each then checks
 * Game.sounds, the clip names of the sounds that were started, in order, or Game.logs. The helpers
 * read private fields by reflection, fire animation-event keys through SendMessage, and build
 * inactive sound objects. This lets a test set fields before any enable-time playback runs.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AudioAndToolTests
{
    /// <summary>
    /// Reads an instance field of any visibility by name. GetField returns null for a misspelled
    /// name, so the GetValue call then throws. A field of another type fails at the cast.
    /// </summary>
    static T Private<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    static void Send(string listener, string key)
    {
        // Takes the same route an animation event would, so the listener's OnAnimationEvent
        // handler decides what each key (such as "click-at" or "music-a") does.
        Game.Find(listener).SendMessage("OnAnimationEvent", key);
    }

    /// <summary>The pool of AudioManager2's group of that name.</summary>
    static List<AudioTemplate> Pool(string group)
    {
        // Takes the first set whose name matches exactly. The pool is the live list, so later
        // plays show up in a list fetched earlier.
        return AudioManager2.main.audioSet.Find(set => set.name == group).pool;
    }

    /// <summary>A StartScene sound object with an AudioSource of a clip (inactive, playOnAwake off).</summary>
    static AudioSource Source(string name, Transform parent, float seconds, float volume)
    {
        // The object is made inactive before any component is added, so AudioSource and any later
        // AudioObject do not wake until the caller activates it.
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        AudioSource source = go.AddComponent<AudioSource>();
        source.playOnAwake = false;
        // The sample count is seconds times the 44100 Hz rate for one channel: 0.2 s gives 8820
        // samples, with any fraction truncated by the int cast.
        source.clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        source.volume = volume;
        return source;
    }

    [Fact]
    public void Job24_AudioManager_plays_by_id_and_reuses_idle_copies()
    {
        Game.Load("StartScene");
        AudioManager manager = AudioManager.Instance;
        Game.Find("AddPlayerButton").SendMessage("Play");
        Game.Frames(1);
        // The scene's own playOnEnable chime has already played on load, so the button's click is
        // recorded second.
        Assert.Equal(new[] { "chime", "click" }, Game.sounds);
        // One pooled copy exists per sound so far. Index 1 is the click's copy because the chime
        // took index 0.
        Assert.Equal(2, manager.audioPool.Count);
        AudioObject copy = manager.audioPool[1];
        Assert.Equal("AudioPool", copy.transform.parent.name);
        Assert.Equal(0.8f, copy.GetActiveAudioSource().volume);

        // After 0.4 s the click has finished, so its copy is idle and "click-at" must reuse it
        // rather than grow the pool. It also moves the copy to (2, 0, 1).
        Game.Seconds(0.4f);
        Assert.False(copy.IsPlaying());
        Send("AudioEvents", "click-at");
        Assert.Equal(2, manager.audioPool.Count);
        Assert.True(copy.IsPlaying());
        Assert.Equal(new Vector3(2, 0, 1), copy.transform.position);

        Game.Seconds(0.4f);
        Send("AudioEvents", "click-later");
        Game.Seconds(0.45f);
        // Still three plays: chime, click and click-at. The click from "click-later" starts only
        // between 0.45 s and 0.55 s after the event.
        Assert.Equal(3, Game.sounds.Count);
        Game.Seconds(0.1f);
        Assert.Equal(4, Game.sounds.Count);
        // The delayed click also goes to the idle click copy, so the pool stays at two.
        Assert.Equal(2, manager.audioPool.Count);
    }

    [Fact]
    public void Job24_a_playOnEnable_AudioObject_registers_itself_and_plays_once()
    {
        Game.Load("StartScene");
        AudioObject chime = Game.Find<AudioObject>("Chime");
        // The chime adds itself to the manager's sounds list when enabled. Its count is kept so
        // that a later re-enable can be checked for not adding it twice.
        Assert.Contains(chime, AudioManager.Instance.sounds);
        int listed = AudioManager.Instance.sounds.Count;
        Assert.Equal(new[] { "chime" }, Game.sounds);
        AudioObject copy = Assert.Single(AudioManager.Instance.audioPool);
        // The pooled copy plays at the chime's own position, (1, 2, 3).
        Assert.Equal(new Vector3(1, 2, 3), copy.transform.position);

        Game.Seconds(0.3f);
        Assert.False(copy.IsPlaying());
        Assert.Single(Game.sounds);

        // Toggling the object off and on fires OnEnable again, which replays through the same copy
        // as before.
        chime.gameObject.SetActive(false);
        chime.gameObject.SetActive(true);
        Game.Frames(1);
        Assert.Equal(new[] { "chime", "chime" }, Game.sounds);
        Assert.Same(copy, Assert.Single(AudioManager.Instance.audioPool));
        Assert.Equal(listed, AudioManager.Instance.sounds.Count);

        // The object is named "Chime" but carries the clip "bell". The record below shows that
        // Game.sounds holds clip names, not object names.
        AudioSource bell = Source("Chime", null, 0.2f, 0.5f);
        bell.clip = AudioClip.Create("bell", 8820, 1, 44100, false);
        // playOnEnable is set while the object is still inactive, so the following SetActive(true)
        // is what triggers playback.
        bell.gameObject.AddComponent<AudioObject>().playOnEnable = true;
        bell.gameObject.SetActive(true);
        Assert.Equal(new[] { "chime", "chime", "bell" }, Game.sounds);
    }

    [Fact]
    public void Synchronize_gives_the_pooled_copy_the_clip_and_volume_the_template_chose()
    {
        Game.Load("StartScene");
        var root = new GameObject("bark");
        root.SetActive(false);
        AudioObject bark = root.AddComponent<AudioObject>();
        // Both flags are set before activation, because playback happens when the object is
        // enabled.
        bark.randomize = true;
        bark.playOnEnable = true;
        for (int i = 0; i < 3; i++)
        {
            // Three children with volumes 0.3, 0.5 and 0.7, so a mismatch in copied volume would
            // show.
            AudioSource source = Source("bark-" + i, root.transform, 0.5f, 0.3f + 0.2f * i);
            // randomList is not public, so the children are added to it through the reflection
            // helper.
            Private<List<AudioSource>>(bark, "randomList").Add(source);
        }

        // Seeding makes the random pick repeatable, but the test compares whatever was chosen
        // rather than naming a child.
        UnityEngine.Random.InitState(3);
        root.SetActive(true);
        AudioSource chosen = bark.GetActiveAudioSource();
        AudioSource played = AudioManager.Instance.audioPool[1].GetActiveAudioSource();
        Assert.Same(chosen.clip, played.clip);
        Assert.Equal(chosen.volume, played.volume);
        Assert.Equal(new[] { "chime", chosen.clip.name }, Game.sounds);
    }

    [Fact]
    public void Collapse_skips_a_recent_duplicate_and_plays_again_after_collapseTime()
    {
        Game.Load("StartScene");
        GameObject button = Game.Find("AddPlayerButton");
        // Two plays in one frame: the second is within the collapse window and is dropped.
        button.SendMessage("Play");
        button.SendMessage("Play");
        Game.Frames(3);
        button.SendMessage("Play");
        // Three frames later a third play is still dropped; only chime and one click are recorded.
        Assert.Equal(2, Game.sounds.Count);
        Game.Seconds(0.1f);
        button.SendMessage("Play");
        Assert.Equal(3, Game.sounds.Count);
        // After 0.1 s the click plays again, and a third pooled copy exists.
        Assert.Equal(3, AudioManager.Instance.audioPool.Count);

        Game.Load("House");
        Game.Frames(1);
        AudioManager2 manager = AudioManager2.main;
        Assert.NotNull(manager.PlayAudioInWorld("chair-hit", AudioType.World, Vector3.zero));
        // A second "chair-hit" at once returns null instead of a template. It is still refused at
        // 0.2 s but accepted by 0.32 s.
        Assert.Null(manager.PlayAudioInWorld("chair-hit", AudioType.World, Vector3.zero));
        Game.Seconds(0.2f);
        Assert.Null(manager.PlayAudioInWorld("chair-hit", AudioType.World, Vector3.zero));
        Game.Seconds(0.12f);
        Assert.NotNull(manager.PlayAudioInWorld("chair-hit", AudioType.World, Vector3.zero));
        // Two "portal" plays at the same moment both play, each on its own template.
        Assert.NotSame(manager.PlayAudio("portal", AudioType.World), manager.PlayAudio("portal", AudioType.World));
        // Filtering keeps only these two ids, because the House scene also records its music
        // track.
        Assert.Equal(new[] { "chair-hit", "chair-hit", "portal", "portal" }, Game.sounds.FindAll(s => s == "chair-hit" || s == "portal"));
    }

    [Fact]
    public void PlayMusic_fades_the_old_track_out_and_the_new_one_in()
    {
        Game.Load("StartScene");
        AudioManager manager = AudioManager.Instance;
        Send("AudioEvents", "music-a");
        // Index 1 holds the music copy, because the chime copy sits at index 0.
        AudioSource a = manager.audioPool[1].GetActiveAudioSource();
        Game.Seconds(1);
        // The track fades in over about two seconds: 0.3 at one second, 0.6 once the fade is done.
        Assert.Equal(0.3f, a.volume, 0.03f);
        Game.Seconds(1.1f);
        Assert.Equal(0.6f, a.volume, 0.001f);
        Send("AudioEvents", "music-a");
        // Asking for the track that is already playing adds no copy.
        Assert.Equal(2, manager.audioPool.Count);

        Send("AudioEvents", "music-b");
        AudioSource b = manager.audioPool[2].GetActiveAudioSource();
        Assert.Equal("music-b", b.clip.name);
        Game.Seconds(1);
        // The crossfade moves both tracks together: a drops from 0.6 to 0.3 while b rises from 0
        // to 0.3. After two seconds a has stopped.
        Assert.Equal(0.3f, a.volume, 0.03f);
        Assert.Equal(0.3f, b.volume, 0.03f);
        Game.Seconds(1.1f);
        Assert.False(a.isPlaying);
        Assert.Equal(0.6f, b.volume, 0.001f);

        Send("AudioEvents", "music-half");
        Game.Seconds(1.1f);
        // "music-half" takes about one second to reach 0.3; "music-full" is given over two seconds
        // to return to 0.6.
        Assert.Equal(0.3f, b.volume, 0.001f);
        Send("AudioEvents", "music-full");
        Game.Seconds(2.1f);
        Assert.Equal(0.6f, b.volume, 0.001f);
        Send("AudioEvents", "stop-music");
        Game.Seconds(1);
        // "stop-music" fades out rather than cutting, so b is still playing a second later.
        Assert.True(b.isPlaying);
        Game.Seconds(1.1f);
        Assert.False(b.isPlaying);
        // Volume changes, the stop and the repeated music-a start no new track, so only three
        // starts are recorded.
        Assert.Equal(new[] { "chime", "music-a", "music-b" }, Game.sounds);

        Send("AudioEvents", "music-b");
        Send("AudioEvents", "stop-music");
        Send("AudioEvents", "music-b");
        // Play, stop and play again in one moment: b ends stopped, and exactly one pooled copy
        // carries the track at full 0.6.
        Game.Seconds(2.1f);
        Assert.False(b.isPlaying);
        Assert.Equal(0.6f, Assert.Single(manager.audioPool, audio => audio.IsPlaying()).GetActiveAudioSource().volume, 0.001f);
    }

    [Fact]
    public void Job25_AudioManager2_plays_by_id_with_random_clips_clicks_and_music()
    {
        Game.Load("House");
        AudioManager2 manager = AudioManager2.main;
        manager.PreLoadClips();
        Game.Frames(2);
        // Preloading and two frames start exactly one music track. The count of sounds so far
        // marks where this test's own sounds begin.
        Assert.Single(Game.sounds, s => s.StartsWith("music-"));
        int heard = Game.sounds.Count;

        Game.Find("Radio2D").SendMessage("PlayAudio");
        // The bark's clip comes from the DogBarks random list, and its volume is the chosen
        // entry's own volume setting.
        AudioTemplate bark = Pool("World").Find(t => t.IsPlaying && t.audioSource.clip.name.StartsWith("dog-"));
        AudioRandomClips barks = Game.Find<AudioRandomClips>("DogBarks");
        Audio_Setting picked = barks.clips.Find(c => c.clip == bark.audioSource.clip);
        Assert.NotNull(picked);
        Assert.Equal(picked.volume, bark.audioSource.volume);
        // One-shot templates stay under the manager's transform when not attached to a follow
        // target.
        Assert.Same(manager.transform, bark.transform.parent);

        Send("AnimationEvents", "lamp-on");
        AudioTemplate click = manager.PlayAudio("click");
        Assert.Equal(AudioType.UI, click.audioType);
        // The "lamp-on" event plays a click of its own, so two clicks follow the bark.
        Assert.Equal(new[] { picked.clip.name, "click", "click" }, Game.sounds.GetRange(heard, 3));
        Assert.Equal(0.8f, click.audioSource.volume);
        // An unknown id yields null rather than throwing.
        Assert.Null(manager.PlayAudio("no-such-sound"));
    }

    [Fact]
    public void PlayAudioInWorld_parents_the_magnet_hum_to_the_weapon_it_follows()
    {
        Game.Load("House");
        Game.Frames(2);
        Player player = Game.Find<Player>("Player1");
        // The warp puts the player where Interact reaches the magnet and equips it as the weapon.
        player.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(new Vector3(-6, 0, -8));
        Game.Frames(1);
        Game.Tap("Interact");
        Magnet magnet = Game.Find<Magnet>("Magnet");
        Assert.Same(magnet, player.weapon);

        Game.Action("Sprint").Press();
        Game.Action("Attack").Press();
        Game.Frames(1);
        // Sprinting while attacking starts one looping hum in the "World loops" pool, parented to
        // the magnet so it follows it.
        AudioTemplate hum = Assert.Single(Pool("World loops"));
        Assert.Equal("magnet", hum.audioSource.clip.name);
        Assert.Same(magnet.transform, hum.transform.parent);
        player.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(new Vector3(0, 0, -12));
        Game.Frames(1);
        Assert.Equal(magnet.transform.position, hum.transform.position);

        Game.Action("Attack").Release();
        Game.Frames(1);
        // Releasing attack stops the hum and returns the template under the manager.
        Assert.Same(AudioManager2.main.transform, hum.transform.parent);
        Assert.False(hum.IsPlaying);
        // Releasing sprint leaves no held input behind.
        Game.Action("Sprint").Release();
    }

    [Fact]
    public void PlayAudio3D_plays_under_parentForSound_with_its_radius_and_rolloff_and_Stop_takes_it_back()
    {
        Game.Load("House");
        Transform speaker = Game.Find("Speaker3D").transform;
        AudioTemplate sound = speaker.GetComponentInChildren<AudioTemplate>();
        Assert.NotNull(sound);
        Assert.StartsWith("parrot-", sound.audioSource.clip.name);
        Assert.Equal(speaker.position, sound.transform.position);
        // The scene's 3D sound carries its radius (12) as maxDistance with linear rolloff.
        Assert.Equal(12, sound.audioSource.maxDistance);
        Assert.Equal(AudioRolloffMode.Linear, sound.audioSource.rolloffMode);
        Assert.True(sound.IsPlaying);

        // Stop hands the template back: it is put under the manager again, its original is
        // cleared, and its source is disabled.
        sound.Stop();
        Assert.Same(AudioManager2.main.transform, sound.transform.parent);
        Assert.Null(sound.original);
        Assert.False(sound.audioSource.enabled);
    }

    [Fact]
    public void Music_picks_no_track_again_until_all_have_played_and_never_twice_in_a_row()
    {
        Game.Load("House");
        Game.Frames(2);
        for (int i = 0; i < 5; i++)
        {
            // Five requested tracks plus the one started on load give six.
            AudioManager2.main.NextMusicTrack(true);
            Game.Frames(1);
        }
        List<string> music = Game.sounds.FindAll(s => s.StartsWith("music-"));
        Assert.Equal(6, music.Count);
        // The first three and the three starting at index 2 are each all different, and index 2
        // differs from index 3. No track repeats within a cycle or across its boundary.
        Assert.Equal(3, new HashSet<string>(music.GetRange(0, 3)).Count);
        Assert.NotEqual(music[2], music[3]);
        Assert.Equal(3, new HashSet<string>(music.GetRange(2, 3)).Count);
        // Only one music template plays at a time; earlier tracks are stopped when the next
        // starts.
        Assert.Single(Pool("Music"), t => t.IsPlaying);

        var single = new AudioList();
        single.audioList.Add(new AudioData { clip = AudioClip.Create("only", 100, 1, 100, false) });
        var history = new List<AudioData>();
        // The caller adds each pick to history itself.
        history.Add(single.GetRandomData(ref history));
        Assert.Same(single.audioList[0], single.GetRandomData(ref history));
        // With every entry already in history, the history is emptied and the only entry is
        // returned again.
        Assert.Empty(history);
    }

    [Fact]
    public void UpdateVolumeSettings_scales_sounds_and_music_and_later_plays()
    {
        Game.Load("House");
        Game.Frames(2);
        Game.Seconds(1.1f);
        AudioTemplate music = Pool("Music")[0];
        // The music's full level here is 0.5.
        Assert.Equal(0.5f, music.audioSource.volume, 0.001f);
        AudioTemplate hit = AudioManager2.main.PlayAudioInWorld("chair-hit", AudioType.World, Vector3.zero);

        Send("AnimationEvents", "volume-low");
        // "volume-low" leaves an already playing one-shot unchanged at once.
        Assert.Equal(0.5f, hit.audioSource.volume, 0.001f);
        Game.Frames(1);
        // Music reaches its lowered level (0.125) only on the next frame, while a sound started
        // now plays at 0.5.
        Assert.Equal(0.125f, music.audioSource.volume, 0.001f);
        Assert.Equal(0.5f, AudioManager2.main.PlayAudio("portal", AudioType.World).audioSource.volume, 0.001f);

        AudioManager2.main.UpdateVolumeSettings();
        // A direct UpdateVolumeSettings call sets the playing hit to 1 at once, and music returns
        // to 0.5 on the next frame.
        Assert.Equal(1, hit.audioSource.volume, 0.001f);
        Game.Frames(1);
        Assert.Equal(0.5f, music.audioSource.volume, 0.001f);
    }

    [Fact]
    public void Job26_AudioTemplate_fades_in_and_out_against_time_and_Fade_stops_after_fading()
    {
        Game.Load("House");
        Game.Frames(2);
        AudioTemplate music = Assert.Single(Pool("Music"));
        Game.Seconds(0.5f);
        // The fade-in is tied to elapsed time: 0.25 at half a second, the full 0.5 after about one
        // second.
        Assert.Equal(0.25f, music.audioSource.volume, 0.02f);
        Game.Seconds(0.6f);
        Assert.Equal(0.5f, music.audioSource.volume, 0.001f);
        Game.Seconds(1);
        music.Fade();
        Game.Seconds(0.5f);
        Assert.True(music.IsPlaying);
        // Fade halves the volume in half a second and stops the template within about a second.
        // Clearing original shows it was released.
        Assert.Equal(0.25f, music.audioSource.volume, 0.03f);
        Game.Seconds(0.55f);
        Assert.False(music.IsPlaying);
        Assert.Null(music.original);

        AudioManager2.main.NextMusicTrack(false);
        // The next track reuses the same template and starts it silent, at volume 0.
        Assert.Equal(0, music.audioSource.volume);
        music.original.collapse = true;
        Game.Seconds(9.5f);
        Assert.True(music.IsPlaying);
        Assert.Equal(0.25f, music.audioSource.volume, 0.03f);
    }

    [Fact]
    public void AudioTemplate_Pause_holds_the_clip_where_it_is_and_UnPause_or_Play_resume_it()
    {
        Game.Load("House");
        Game.Frames(2);
        AudioTemplate music = Assert.Single(Pool("Music"));
        Game.Seconds(1);
        music.Pause();
        float time = music.audioSource.time;
        Game.Seconds(0.5f);
        Assert.True(music.IsPaused);
        // While paused, the playback time does not advance.
        Assert.Equal(time, music.audioSource.time);
        music.UnPause();
        Game.Seconds(0.5f);
        Assert.Equal(time + 0.5f, music.audioSource.time, 0.02f);

        music.Pause();
        music.Play();
        Assert.False(music.IsPaused);
        Game.Frames(1);
        // Play on a paused template resumes from the held time rather than restarting, and records
        // no new start.
        Assert.Equal(time + 0.5f + 1 / 60f, music.audioSource.time, 0.02f);
        Assert.Single(Game.sounds, s => s.StartsWith("music-"));

        // Paused and put away, the template is set up anew for the next track and plays it.
        music.Pause();
        music.gameObject.SetActive(false);
        AudioManager2.main.NextMusicTrack(false);
        Game.Frames(2);
        Assert.True(music.IsPlaying);
    }

    [Fact]
    public void AudioTemplate_Loop_crossfades_a_second_source_in_the_last_20_percent_and_swaps()
    {
        Game.Load("House");
        Game.Frames(1);
        var hum = (AudioTemplate_Loop)AudioManager2.main.PlayAudio("magnet", AudioType.World);
        AudioSource first = hum.audioSource, second = hum.audioSource2;
        // At 1.55 s the second source is still silent, and by 1.7 s it has started: the crossfade
        // opens in the last fifth of the clip.
        Game.Seconds(1.55f);
        Assert.False(second.isPlaying);
        Game.Seconds(0.15f);
        Assert.True(second.isPlaying);
        Assert.Same(first, hum.audioSource);
        Assert.InRange(second.volume, 0.2f, 0.45f);
        // During the crossfade the first source keeps the full 0.7 while the second rises.
        Assert.Equal(0.7f, first.volume, 0.001f);

        Game.Seconds(0.15f);
        // The two sources swap roles: audioSource now refers to the one that fades on, and
        // audioSource2 to the one fading out.
        Assert.Same(second, hum.audioSource);
        Assert.Same(first, hum.audioSource2);
        Assert.Equal(0.7f, second.volume, 0.001f);
        Game.Seconds(0.1f);
        Assert.InRange(first.volume, 0.1f, 0.25f);
        Game.Seconds(0.1f);
        Assert.False(first.isPlaying);
        // The faded-out source is stopped and also disabled.
        Assert.False(first.enabled);
        Assert.True(hum.IsPlaying);

        // For 150 frames at least one source is audible, so the loop never has a gap.
        for (int frame = 0; frame < 150; frame++)
        {
            Game.Frames(1);
            Assert.True(first.isPlaying || second.isPlaying);
        }
        hum.Fade();
        Game.Seconds(0.25f);
        // Fade halves the loop's 0.7 in a quarter second, and both sources are silent by about
        // half a second.
        Assert.Equal(0.35f, hum.audioSource.volume, 0.05f);
        Game.Seconds(0.3f);
        Assert.False(first.isPlaying || second.isPlaying);
        Assert.Null(hum.original);

        hum = (AudioTemplate_Loop)AudioManager2.main.PlayAudio("magnet", AudioType.World);
        Game.Frames(2);
        hum.Pause();
        hum.gameObject.SetActive(false);
        // A paused, deactivated loop template is reused for the next "magnet" request and plays
        // again.
        Assert.Same(hum, AudioManager2.main.PlayAudio("magnet", AudioType.World));
        Game.Frames(2);
        Assert.True(hum.audioSource.isPlaying);
    }

    [Fact]
    public void Job28_LandPlane_contains_points_within_the_floor_renderer_extents()
    {
        Game.Load("House");
        Game.Frames(1);
        Send("AnimationEvents", "floor-check");
        // The "floor-check" event writes both checks for the follower into the FloorCheck text.
        Assert.Equal("Follower on Floor: True, ignoring zero: True", Game.Find<TextMeshProUGUI>("FloorCheck").text);

        LandPlane floor = Game.Find<LandPlane>("Floor");
        // Height is not checked, and points exactly on the ±20 edges count as inside.
        Assert.True(floor.ContainsPoint(new Vector3(20, 5, -20)));
        Assert.False(floor.ContainsPoint(new Vector3(20.01f, 0, 0)));
        Assert.False(floor.ContainsPoint(new Vector3(0, 0, -20.01f)));
        Assert.True(floor.ContainsPointIgnoreZero(new Vector3(-20, -3, 20)));
        Assert.False(floor.ContainsPointIgnoreZero(new Vector3(-20.01f, 0, 0)));

        // A plane built from scratch, centered at (5, 0, 5) and scaled 0.2 by 0.2, where the two
        // checks give different answers near its edge.
        LandPlane mat = Scenes.Piece("Mat", null, new Vector3(5, 0, 5), new Vector3(0.2f, 0.01f, 0.2f)).AddComponent<LandPlane>();
        Assert.False(mat.ContainsPoint(new Vector3(5.4f, 0, 5)));
        Assert.True(mat.ContainsPointIgnoreZero(new Vector3(5.4f, 0, 4.6f)));
        Assert.False(mat.ContainsPointIgnoreZero(new Vector3(5.6f, 0, 5)));
    }

    [Fact]
    public void Job29_SimpleFollower_takes_the_target_position_each_frame()
    {
        Game.Load("House");
        Transform follower = Game.Find("Follower").transform, target = Game.Find("FollowTarget").transform;
        Game.Frames(1);
        // After one frame the follower already sits at the target's starting position.
        Assert.Equal(new Vector3(3, 1.5f, -4), follower.position);
        Send("AnimationEvents", "push-chair");
        for (int frame = 0; frame < 20; frame++)
        {
            Game.Frames(1);
            Assert.Equal(target.position, follower.position);
        }
        // The chair push moved the target by the end of the loop, and the follower matched it
        // every frame.
        Assert.True(follower.position.z > -3);
    }

    [Fact]
    public void Job30_ClickDebug_logs_the_selection_on_release_and_the_lamp_logs_enable_and_disable()
    {
        Game.Load("StartScene");
        Game.Find<Selectable>("AddPlayerButton").Select();
        Game.Action("Mouse0").Press();
        Game.Frames(1);
        // Pressing alone logs nothing; the selection is logged after release.
        Assert.Empty(Game.logs);
        Game.Action("Mouse0").Release();
        Game.Frames(2);
        Assert.Equal(new[] { "Error: click event debug : AddPlayerButton (UnityEngine.GameObject)" }, Game.logs);

        Game.Load("House");
        // The lamp logs on enable when the scene loads, so the log is cleared before the toggle is
        // checked.
        Assert.Contains("Error: Lamp (UnityEngine.GameObject) On Enable", Game.logs);
        Game.logs.Clear();
        Send("AnimationEvents", "lamp-off");
        Send("AnimationEvents", "lamp-on");
        Assert.Equal(new[] { "Error: Lamp (UnityEngine.GameObject) On Disable", "Error: Lamp (UnityEngine.GameObject) On Enable" }, Game.logs);
    }

    [Fact]
    public void Job31_DropdownSample_shows_both_values_or_the_error_when_nothing_is_chosen()
    {
        Game.Load("StartScene");
        GameObject sample = Game.Find("DropdownSample");
        TextMeshProUGUI text = Game.Find<TextMeshProUGUI>("SelectionText");
        sample.SendMessage("OnButtonClick");
        // Clicking before any value is set shows the error text.
        Assert.Equal("Error: Please make a selection", text.text);

        Game.Find<TMP_Dropdown>("DropdownWithoutPlaceholder").value = 2;
        Game.Find<TMP_Dropdown>("DropdownWithPlaceholder").value = 0;
        sample.SendMessage("OnButtonClick");
        // The two values are shown in the order of the dropdowns, "2 - 0".
        Assert.Equal("Selected values:\n2 - 0", text.text);
    }
}
