// Builds the House's world: Pooler, AudioManager2 with its groups, the Floor, the portals, the help zone, the chair, the wall and the small helpers.
using TMPro;
using UnityEngine;

public static partial class Scenes
{
	static partial void BuildWorld()
	{
		new GameObject("Pooler").AddComponent<Pooler>();

		// AudioManager2: built inactive so its Awake runs with the groups in place. Templates are prefab assets.
		var audioRoot = new GameObject("AudioManager2");
		audioRoot.SetActive(false);
		AudioManager2 audioManager = audioRoot.AddComponent<AudioManager2>();

		GameObject uiTemplateRoot = Prefab("UISoundTemplate");
		AudioTemplate uiTemplate = uiTemplateRoot.AddComponent<AudioTemplate>();
		uiTemplate.audioSource = uiTemplateRoot.AddComponent<AudioSource>();
		uiTemplate.audioSource.playOnAwake = false;
		uiTemplate.audioType = AudioType.UI;
		EngineLoop.MakeAsset(uiTemplateRoot);

		GameObject worldTemplateRoot = Prefab("WorldSoundTemplate");
		AudioTemplate worldTemplate = worldTemplateRoot.AddComponent<AudioTemplate>();
		worldTemplate.audioSource = worldTemplateRoot.AddComponent<AudioSource>();
		worldTemplate.audioSource.playOnAwake = false;
		worldTemplate.audioSource.maxDistance = 30;
		worldTemplate.audioSource.rolloffMode = AudioRolloffMode.Linear;
		worldTemplate.audioType = AudioType.World;
		EngineLoop.MakeAsset(worldTemplateRoot);

		GameObject loopTemplateRoot = Prefab("LoopSoundTemplate");
		AudioTemplate_Loop loopTemplate = loopTemplateRoot.AddComponent<AudioTemplate_Loop>();
		loopTemplate.audioSource = loopTemplateRoot.AddComponent<AudioSource>();
		loopTemplate.audioSource.playOnAwake = false;
		loopTemplate.audioSource.maxDistance = 30;
		loopTemplate.audioSource2 = loopTemplateRoot.AddComponent<AudioSource>();
		loopTemplate.audioSource2.playOnAwake = false;
		loopTemplate.audioSource2.maxDistance = 30;
		loopTemplate.audioType = AudioType.World;
		loopTemplate.fadeTimeSec = 0.5f;
		EngineLoop.MakeAsset(loopTemplateRoot);

		GameObject musicTemplateRoot = Prefab("MusicTemplate");
		AudioTemplate musicTemplate = musicTemplateRoot.AddComponent<AudioTemplate>();
		musicTemplate.audioSource = musicTemplateRoot.AddComponent<AudioSource>();
		musicTemplate.audioSource.playOnAwake = false;
		musicTemplate.audioType = AudioType.Music;
		musicTemplate.fadeTimeSec = 1;
		EngineLoop.MakeAsset(musicTemplateRoot);

		// Random clip sets: the entry's id is its own clip's name, the clip played is drawn from the set.
		var dogBarks = new GameObject("DogBarks");
		dogBarks.transform.SetParent(audioRoot.transform, false);
		AudioRandomClips dogBarkClips = dogBarks.AddComponent<AudioRandomClips>();
		dogBarkClips.clips.Add(new Audio_Setting { clip = AudioClip.Create("dog-1", 22050, 1, 44100, false), volume = 1 });
		dogBarkClips.clips.Add(new Audio_Setting { clip = AudioClip.Create("dog-2", 22050, 1, 44100, false), volume = 0.8f });
		dogBarkClips.clips.Add(new Audio_Setting { clip = AudioClip.Create("dog-3", 22050, 1, 44100, false), volume = 0.6f });
		var steps = new GameObject("Steps");
		steps.transform.SetParent(audioRoot.transform, false);
		AudioRandomClips stepClips = steps.AddComponent<AudioRandomClips>();
		stepClips.clips.Add(new Audio_Setting { clip = AudioClip.Create("step-1", 11025, 1, 44100, false), volume = 0.5f });
		stepClips.clips.Add(new Audio_Setting { clip = AudioClip.Create("step-2", 11025, 1, 44100, false), volume = 0.4f });
		var parrotCalls = new GameObject("ParrotCalls");
		parrotCalls.transform.SetParent(audioRoot.transform, false);
		AudioRandomClips parrotClips = parrotCalls.AddComponent<AudioRandomClips>();
		parrotClips.clips.Add(new Audio_Setting { clip = AudioClip.Create("parrot-1", 33075, 1, 44100, false), volume = 1 });
		parrotClips.clips.Add(new Audio_Setting { clip = AudioClip.Create("parrot-2", 33075, 1, 44100, false), volume = 0.7f });

		// The dog and the parrot ask for their call every frame; collapse lets one call finish before the next.
		AudioData dogBark = WorldAudioEntry("dog-1", 0.5f, 1);
		dogBark.randomData = dogBarkClips;
		dogBark.collapse = true;
		dogBark.collapseTime = 0.5f;
		AudioData parrotCall = WorldAudioEntry("parrot-1", 0.75f, 1);
		parrotCall.randomData = parrotClips;
		parrotCall.collapse = true;
		parrotCall.collapseTime = 0.75f;
		AudioData step = WorldAudioEntry("step-1", 0.25f, 0.5f);
		step.randomData = stepClips;
		step.collapse = true;
		step.collapseTime = 0.2f;
		AudioData chairHit = WorldAudioEntry("chair-hit", 0.5f, 1);
		chairHit.collapse = true;
		chairHit.collapseTime = 0.3f;
		var uiGroup = new AudioList { name = "UI", type = AudioType.UI, audioTemplatePrefab = uiTemplate };
		uiGroup.audioList.Add(WorldAudioEntry("click", 0.1f, 0.8f));
		var worldGroup = new AudioList { name = "World", type = AudioType.World, audioTemplatePrefab = worldTemplate };
		worldGroup.audioList.Add(WorldAudioEntry("cat-reaction", 1, 1));
		worldGroup.audioList.Add(dogBark);
		worldGroup.audioList.Add(parrotCall);
		worldGroup.audioList.Add(chairHit);
		worldGroup.audioList.Add(WorldAudioEntry("portal", 1, 1));
		worldGroup.audioList.Add(WorldAudioEntry("weapon_setup", 0.5f, 0.9f));
		worldGroup.audioList.Add(step);
		worldGroup.audioList.Add(WorldAudioEntry("alien-shot", 0.4f, 1));
		worldGroup.audioList.Add(WorldAudioEntry("human-shot", 0.4f, 1));
		// The magnet hums for as long as it is held: its group plays through the looping template.
		var loopGroup = new AudioList { name = "World loops", type = AudioType.World, audioTemplatePrefab = loopTemplate };
		loopGroup.audioList.Add(WorldAudioEntry("magnet", 2, 0.7f));
		var musicGroup = new AudioList { name = "Music", type = AudioType.Music, audioTemplatePrefab = musicTemplate };
		musicGroup.audioList.Add(WorldAudioEntry("music-1", 10, 0.5f));
		musicGroup.audioList.Add(WorldAudioEntry("music-2", 10, 0.5f));
		musicGroup.audioList.Add(WorldAudioEntry("music-3", 10, 0.5f));
		audioManager.audioSet.Add(uiGroup);
		audioManager.audioSet.Add(worldGroup);
		audioManager.audioSet.Add(loopGroup);
		audioManager.audioSet.Add(musicGroup);
		audioRoot.SetActive(true);

		// The floor: top surface at y = 0.
		LandPlane floor = Piece("Floor", null, new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40)).AddComponent<LandPlane>();

		// Two connected portals; Jump inside one moves the controlled player to the other.
		GameObject portalA = Piece("PortalA", null, new Vector3(6, 0, -12));
		BoxCollider portalATrigger = portalA.AddComponent<BoxCollider>();
		portalATrigger.isTrigger = true;
		portalATrigger.center = new Vector3(0, 1, 0);
		portalATrigger.size = new Vector3(2, 2, 2);
		Portal portalAScript = portalA.AddComponent<Portal>();
		portalAScript.collider = portalATrigger;
		portalAScript.autoTeleportSphereCages = true;
		GameObject portalB = Piece("PortalB", null, new Vector3(6, 0, 8));
		BoxCollider portalBTrigger = portalB.AddComponent<BoxCollider>();
		portalBTrigger.isTrigger = true;
		portalBTrigger.center = new Vector3(0, 1, 0);
		portalBTrigger.size = new Vector3(2, 2, 2);
		Portal portalBScript = portalB.AddComponent<Portal>();
		portalBScript.collider = portalBTrigger;
		portalAScript.connect = portalBScript;
		portalBScript.connect = portalAScript;

		// The help zone behind the players' start.
		GameObject help = Piece("PlayerHelp", null, new Vector3(-3, 1, -15.5f));
		BoxCollider helpTrigger = help.AddComponent<BoxCollider>();
		helpTrigger.isTrigger = true;
		helpTrigger.size = new Vector3(3, 2, 2);
		help.AddComponent<PlayerHelp>().message = "Move with the stick. Hold Sprint to aim and Attack to shoot. Interact at a rack to take its weapon; Jump in a portal.";

		// The chair: a loose body that makes a pooled noise and "chair-hit" when it hits something fast.
		GameObject noiseRoot = Prefab("ChairNoise");
		NoiseSource noise = noiseRoot.AddComponent<NoiseSource>();
		noise.alertTag = "Noise";
		noise.radius = 10;
		noise.noiseFX = Piece("NoiseFX", noiseRoot.transform, Vector3.zero);
		noise.noiseFX.AddComponent<ParticleSystem>();
		noise.noiseFX.SetActive(false);
		EngineLoop.MakeAsset(noiseRoot);
		GameObject chair = Piece("Chair", null, new Vector3(3, 0.5f, -4), new Vector3(1, 1, 1));
		Rigidbody chairBody = chair.AddComponent<Rigidbody>();
		chairBody.mass = 5;
		chairBody.linearDamping = 0.5f;
		DynamicObstacle obstacle = chair.AddComponent<DynamicObstacle>();
		obstacle.noisePrefab = noise;
		obstacle.rigidbody = chairBody;

		Piece("Wall", null, new Vector3(8, 1.5f, 10), new Vector3(4, 3, 0.5f));

		// A follower that keeps to a marker riding on the chair.
		GameObject followTarget = Piece("FollowTarget", chair.transform, new Vector3(0, 1, 0));
		GameObject follower = Piece("Follower", null, new Vector3(0, 0, -6));
		SimpleFollower simpleFollower = follower.AddComponent<SimpleFollower>();
		simpleFollower.follower = follower.transform;
		simpleFollower.target = followTarget.transform;

		// A lamp that logs when it is switched on and off.
		GameObject lamp = Piece("Lamp", null, new Vector3(-8, 2.5f, 0), Vector3.zero, 0.3f);
		lamp.AddComponent<GameobjectActivation_Debug>();

		// 2D and 3D sound players; the speaker's sound plays under the speaker and again each time it is enabled.
		var radio = new GameObject("Radio2D");
		radio.transform.position = new Vector3(-10, 1, 0);
		PlayAudio2D radioPlayer = radio.AddComponent<PlayAudio2D>();
		radioPlayer.id = "dog-1";
		radioPlayer.type = AudioType.World;
		var speaker = new GameObject("Speaker3D");
		speaker.SetActive(false);
		speaker.transform.position = new Vector3(10, 2, -8);
		PlayAudio3D speakerPlayer = speaker.AddComponent<PlayAudio3D>();
		speakerPlayer.playOnEnable = true;
		speakerPlayer.id = "parrot-1";
		speakerPlayer.type = AudioType.World;
		speakerPlayer.center = speaker.transform;
		speakerPlayer.parentForSound = speaker.transform;
		speakerPlayer.useSpecialRadius = true;
		speakerPlayer.radius = 12;
		speakerPlayer.useSpecialRollof = true;
		speakerPlayer.rollofMode = AudioRolloffMode.Linear;
		speaker.SetActive(true);

		// A label the floor check writes to.
		var floorLabel = new GameObject("FloorCheck");
		TextMeshProUGUI floorText = floorLabel.AddComponent<TextMeshProUGUI>();

		// Animation events the host fires with `send AnimationEvents OnAnimationEvent <key>`; "lamp-on" has two entries.
		var events = new GameObject("AnimationEvents");
		AnimationEventsListener listener = events.AddComponent<AnimationEventsListener>();
		AddEvent(listener, "lamp-off", () => lamp.SetActive(false));
		AddEvent(listener, "lamp-on", () => lamp.SetActive(true));
		AddEvent(listener, "lamp-on", AudioManager2.PlayClick);
		AddEvent(listener, "push-chair", () => chairBody.AddForce(new Vector3(5, 0, 14).normalized * 12 * chairBody.mass, ForceMode.Impulse));
		AddEvent(listener, "floor-check", () => floorText.text = "Follower on Floor: " + floor.ContainsPoint(follower.transform.position) + ", ignoring zero: " + floor.ContainsPointIgnoreZero(follower.transform.position));
		AddEvent(listener, "volume-low", () => audioManager.UpdateVolumeSettings(0.5f, 0.25f));
	}

	/// <summary>An AudioManager2 entry: its id is the clip's name.</summary>
	static AudioData WorldAudioEntry(string id, float seconds, float volume)
	{
		return new AudioData { clip = AudioClip.Create(id, (int)(seconds * 44100), 1, 44100, false), volume = volume };
	}
}
