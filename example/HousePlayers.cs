// Builds the House's players: LevelManager with its four PlayersSystem variants, the weapon racks (AlienGun, Magnet, Spherizator) and a TargetCrate.
using System.Reflection;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static partial class Scenes
{
	static partial void BuildPlayers()
	{
		int hitMask = (1 << 0) | (1 << CharacterLayer);

		// Effect prefabs: blood for the players, the bullet's decal and hit effect.
		GameObject bloodSplash = Effect("PlayerBloodSplash", 1);
		GameObject blood = Effect("PlayerBlood", 2);
		GameObject decal = Prefab("BulletDecal");
		decal.transform.localScale = new Vector3(0.2f, 0.2f, 0.01f);
		decal.AddComponent<MeshRenderer>();
		EngineLoop.MakeAsset(decal);
		Bullet bullet = BulletPrefab("AlienBullet", 3, hitMask, decal, Effect("BulletHitFX", 1));

		// The cage the Spherizator puts a character in: a ball the magnet can push into a portal.
		GameObject cageObject = Prefab("SphereCage");
		cageObject.AddComponent<MeshRenderer>();
		cageObject.AddComponent<SphereCollider>().radius = 0.5f;
		var cageBody = cageObject.AddComponent<Rigidbody>();
		cageBody.linearDamping = 1;
		var cage = cageObject.AddComponent<SphereCage>();
		cage.lifeTimeSec = 10;
		EngineLoop.MakeAsset(cageObject);

		// LevelManager and the variants, off until LevelManager.Start turns on the one whose count matches.
		var levelObject = new GameObject("LevelManager");
		var level = levelObject.AddComponent<LevelManager>();
		level.playersVariants = new PlayersSystem[4];
		for (int count = 1; count <= 4; count++)
		{
			var variant = new GameObject("Players" + count);
			variant.SetActive(false);
			variant.transform.SetParent(levelObject.transform, false);
			var system = variant.AddComponent<PlayersSystem>();
			for (int i = 1; i <= count; i++)
			{
				system.players.Add(BuildPlayer(variant.transform, i, bloodSplash, blood));
			}
			level.playersVariants[count - 1] = system;
		}

		// AlienGun rack: the gun shoots pooled bullets from its muzzle.
		var gunRack = new GameObject("AlienGunRack");
		gunRack.transform.position = new Vector3(-3, 0, -8);
		var gunRackTrigger = gunRack.AddComponent<BoxCollider>();
		gunRackTrigger.isTrigger = true;
		gunRackTrigger.center = new Vector3(0, 1, 0);
		gunRackTrigger.size = new Vector3(2, 2, 2);
		var gunRackHolder = gunRack.AddComponent<WeaponHolder>();
		gunRackHolder.previewPoint = Piece("AlienGunPreviewPoint", gunRack.transform, Vector3.zero).transform;

		var alienGunObject = new GameObject("AlienGun");
		alienGunObject.SetActive(false);
		alienGunObject.transform.SetParent(gunRackHolder.previewPoint, false);
		var alienGun = alienGunObject.AddComponent<AlienGun>();
		var gunPreview = Piece("AlienGunPreview", alienGunObject.transform, new Vector3(0, 1, 0));
		gunPreview.transform.localScale = new Vector3(0.2f, 0.2f, 0.6f);
		gunPreview.AddComponent<MeshRenderer>();
		var gunBarrel = Piece("AlienGunBarrel", alienGunObject.transform, new Vector3(0.25f, 1, 0.5f));
		var gun = gunBarrel.AddComponent<Gun>();
		var gunModel = Piece("AlienGunModel", gunBarrel.transform, Vector3.zero);
		gunModel.transform.localScale = new Vector3(0.15f, 0.15f, 0.5f);
		gunModel.AddComponent<MeshRenderer>();
		gunModel.SetActive(false);
		gun.leftHandPoint = Piece("AlienGunLeftHand", gunBarrel.transform, new Vector3(-0.05f, 0, 0.1f)).transform;
		gun.rightHandPoint = Piece("AlienGunRightHand", gunBarrel.transform, new Vector3(0, -0.05f, -0.15f)).transform;
		var gunMuzzle = Piece("AlienGunMuzzle", gunBarrel.transform, new Vector3(0, 0, 0.4f));
		gun.muzzlePoint = gunMuzzle.transform;
		gun.muzzleShootPS = gunMuzzle.AddComponent<ParticleSystem>();
		gun.muzzleShootPS.loop = false;
		gun.muzzleShootPS.playOnAwake = false;
		gun.muzzleShootPS.startLifetime = 0.2f;
		gun.bulletPrefab = bullet;
		gun.cooldownSec = 0.5f;
		gun.shotSound = "alien-shot";
		alienGun.gun = gun;
		alienGun.combatModel = gunModel;
		alienGun.previewModel = gunPreview;
		gunRackHolder.myWeapon = alienGun;
		alienGunObject.SetActive(true);

		// Magnet rack: the beam pulls (Attack) or pushes (Attack1) the body it hits.
		var magnetRack = new GameObject("MagnetRack");
		magnetRack.transform.position = new Vector3(-6, 0, -8);
		var magnetRackTrigger = magnetRack.AddComponent<BoxCollider>();
		magnetRackTrigger.isTrigger = true;
		magnetRackTrigger.center = new Vector3(0, 1, 0);
		magnetRackTrigger.size = new Vector3(2, 2, 2);
		var magnetRackHolder = magnetRack.AddComponent<WeaponHolder>();
		magnetRackHolder.previewPoint = Piece("MagnetPreviewPoint", magnetRack.transform, Vector3.zero).transform;

		var magnetObject = new GameObject("Magnet");
		magnetObject.SetActive(false);
		magnetObject.transform.SetParent(magnetRackHolder.previewPoint, false);
		var magnet = magnetObject.AddComponent<Magnet>();
		var magnetPreview = Piece("MagnetPreview", magnetObject.transform, new Vector3(0, 1, 0));
		magnetPreview.transform.localScale = new Vector3(0.3f, 0.3f, 0.5f);
		magnetPreview.AddComponent<MeshRenderer>();
		var magnetRoot = Piece("MagnetRoot", magnetObject.transform, new Vector3(0.25f, 1, 0.5f));
		var magnetModel = Piece("MagnetModel", magnetRoot.transform, Vector3.zero);
		magnetModel.transform.localScale = new Vector3(0.25f, 0.25f, 0.45f);
		magnetModel.AddComponent<MeshRenderer>();
		magnetModel.SetActive(false);
		var magnetMuzzle = Piece("MagnetMuzzle", magnetRoot.transform, new Vector3(0, 0, 0.4f));
		var magnetRay = Piece("MagnetRay", magnetMuzzle.transform, Vector3.zero);
		magnetRay.SetActive(false);
		magnetRay.AddComponent<LineRenderer>();
		magnet.magnetRay = magnetRay.AddComponent<ParticleSystem>();
		var magnetProcess = Piece("MagnetProcessFX", magnetObject.transform, Vector3.zero);
		magnet.magnetProcessPS = magnetProcess.AddComponent<ParticleSystem>();
		magnet.magnetProcessPS.playOnAwake = false;
		magnet.maxDistance = 10;
		magnet.rootGun = magnetRoot.transform;
		magnet.muzzle = magnetMuzzle.transform;
		magnet.castMask = hitMask;
		magnet.combatModel = magnetModel;
		magnet.previewModel = magnetPreview;
		magnetRackHolder.myWeapon = magnet;
		magnetObject.SetActive(true);

		// Spherizator rack: the laser charges a character and cages it in a pooled SphereCage.
		var sphereRack = new GameObject("SpherizatorRack");
		sphereRack.transform.position = new Vector3(0, 0, -8);
		var sphereRackTrigger = sphereRack.AddComponent<BoxCollider>();
		sphereRackTrigger.isTrigger = true;
		sphereRackTrigger.center = new Vector3(0, 1, 0);
		sphereRackTrigger.size = new Vector3(2, 2, 2);
		var sphereRackHolder = sphereRack.AddComponent<WeaponHolder>();
		sphereRackHolder.previewPoint = Piece("SpherizatorPreviewPoint", sphereRack.transform, Vector3.zero).transform;

		var spherizatorObject = new GameObject("Spherizator");
		spherizatorObject.SetActive(false);
		spherizatorObject.transform.SetParent(sphereRackHolder.previewPoint, false);
		var spherizator = spherizatorObject.AddComponent<Spherizator>();
		var spherizatorPreview = Piece("SpherizatorPreview", spherizatorObject.transform, new Vector3(0, 1, 0));
		spherizatorPreview.transform.localScale = new Vector3(0.25f, 0.25f, 0.5f);
		spherizatorPreview.AddComponent<MeshRenderer>();
		var spherizatorRoot = Piece("SpherizatorRoot", spherizatorObject.transform, new Vector3(0.25f, 1, 0.5f));
		var spherizatorModel = Piece("SpherizatorModel", spherizatorRoot.transform, Vector3.zero);
		spherizatorModel.transform.localScale = new Vector3(0.2f, 0.2f, 0.45f);
		spherizatorModel.AddComponent<MeshRenderer>();
		spherizatorModel.SetActive(false);
		var spherizatorMuzzle = Piece("SpherizatorMuzzle", spherizatorRoot.transform, new Vector3(0, 0, 0.4f));
		var laser = Piece("SpherizatorLaser", spherizatorMuzzle.transform, Vector3.zero);
		laser.SetActive(false);
		spherizator.laser = laser.AddComponent<LineRenderer>();
		var spherizatorProcess = Piece("SpherizatorProcessFX", spherizatorMuzzle.transform, Vector3.zero);
		spherizator.spherizationProcessPS = spherizatorProcess.AddComponent<ParticleSystem>();
		spherizator.spherizationProcessPS.playOnAwake = false;
		var progressObject = Piece("SpherizatorProgress", spherizatorObject.transform, Vector3.zero);
		progressObject.SetActive(false);
		var progress = progressObject.AddComponent<UI_HelpWidget>();
		var progressRoot = new GameObject("SpherizatorProgressRoot", typeof(RectTransform));
		progressRoot.transform.SetParent(progressObject.transform, false);
		progress.root = progressRoot.transform;
		progress.layout = progressRoot.AddComponent<VerticalLayoutGroup>();
		var progressText = new GameObject("SpherizatorProgressText", typeof(RectTransform));
		progressText.transform.SetParent(progressRoot.transform, false);
		progress.messageTMP = progressText.AddComponent<TextMeshProUGUI>();
		spherizator.progressWidget = progress;
		spherizator.maxDistance = 10;
		spherizator.rootGun = spherizatorRoot.transform;
		spherizator.muzzle = spherizatorMuzzle.transform;
		// The Ragdoll layer too, so the beam reaches a dead character's CharacterPart.
		spherizator.castMask = hitMask | (1 << RagdollLayer);
		spherizator.forceMassPerSec = 0.25f;
		spherizator.sphereSagePrefab = cage;
		spherizator.combatModel = spherizatorModel;
		spherizator.previewModel = spherizatorPreview;
		sphereRackHolder.myWeapon = spherizator;
		spherizatorObject.SetActive(true);

		// A box to shoot and pull, in front of the AlienGun rack.
		var crate = Piece("TargetCrate", null, new Vector3(-3, 0.6f, -4), Vector3.one * 1.2f);
		crate.AddComponent<Rigidbody>().linearDamping = 2;
	}

	/// <summary>Player i of a variant at its start point, facing +Z, with its camera rig beside it.</summary>
	static Player BuildPlayer(Transform variant, int i, GameObject bloodSplash, GameObject blood)
	{
		string name = "Player" + i;
		var playerObject = new GameObject(name);
		playerObject.layer = CharacterLayer;
		playerObject.transform.SetParent(variant, false);
		playerObject.transform.position = new Vector3(-3 + 2 * (i - 1), 0, -12);
		playerObject.AddComponent<MeshRenderer>();
		var agent = playerObject.AddComponent<NavMeshAgent>();
		agent.speed = 3.5f;
		var animator = playerObject.AddComponent<Animator>();
		var body = playerObject.AddComponent<Rigidbody>();
		body.isKinematic = true;
		var box = playerObject.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.9f, 0);
		box.size = new Vector3(0.6f, 1.8f, 0.6f);
		var center = Piece(name + "Center", playerObject.transform, new Vector3(0, 0.9f, 0));
		var alert = playerObject.AddComponent<AlertTarget>();
		alert.alertTag = "Player";
		alert.center = center.transform;

		// Ragdoll bones: kinematic, colliders off until death.
		var hips = Piece(name + "Hips", playerObject.transform, new Vector3(0, 1, 0), new Vector3(0.4f, 0.3f, 0.3f));
		hips.layer = CharacterLayer;
		hips.GetComponent<Collider>().enabled = false;
		var hipsBody = hips.AddComponent<Rigidbody>();
		hipsBody.isKinematic = true;
		var head = Piece(name + "Head", playerObject.transform, new Vector3(0, 1.6f, 0), default(Vector3), 0.15f);
		head.layer = CharacterLayer;
		head.GetComponent<Collider>().enabled = false;
		var headBody = head.AddComponent<Rigidbody>();
		headBody.isKinematic = true;
		var ragdoll = playerObject.AddComponent<RagdollController>();
		ragdoll.animator = animator;
		ragdoll.ragdollLayer = RagdollLayer;
		ragdoll.mainRB = body;
		ragdoll.headRB = headBody;
		ragdoll.bonesRB = new[] { hipsBody, headBody };
		ragdoll.mainCollider = box;
		ragdoll.bonesColliders = new Collider[] { hips.GetComponent<Collider>(), head.GetComponent<Collider>() };

		var player = playerObject.AddComponent<Player>();
		SetPlayerField(player, "nmAgent", agent);
		SetPlayerField(player, "animator", animator);
		player.center = center.transform;
		player.radius = 1;
		player.gravityMass = 1;
		player.ragdoll = ragdoll;
		player.bloodSplashFX = bloodSplash;
		player.bloodFX = blood;
		player.hitPointMarker = Piece(name + "HitPoint", playerObject.transform, new Vector3(0, 1, 2)).transform;

		// Help widget over the head: the scaler grows its root when a PlayerHelp zone shows a message.
		var helpObject = Piece(name + "Help", playerObject.transform, new Vector3(0, 2.3f, 0));
		var help = helpObject.AddComponent<UI_HelpWidget>();
		var helpRoot = new GameObject(name + "HelpRoot", typeof(RectTransform));
		helpRoot.transform.SetParent(helpObject.transform, false);
		helpRoot.transform.localScale = Vector3.zero;
		helpRoot.SetActive(false);
		help.root = helpRoot.transform;
		help.layout = helpRoot.AddComponent<VerticalLayoutGroup>();
		var helpText = new GameObject(name + "HelpText", typeof(RectTransform));
		helpText.transform.SetParent(helpRoot.transform, false);
		help.messageTMP = helpText.AddComponent<TextMeshProUGUI>();
		help.scaler = new ScaleUpAnimationControl { target = helpRoot.transform, timeSec = 0.2f };
		player.help = help;

		// Camera rig: this player's brain follows only the cameras on its own channel.
		var channel = (OutputChannels)(1 << i);
		var rig = Piece(name + "Camera", variant, Vector3.zero);
		var playerCamera = rig.AddComponent<PlayerCamera>();
		var view = Piece(name + "View", rig.transform, playerObject.transform.position + new Vector3(0, 2, -5));
		playerCamera.camera = view.AddComponent<Camera>();
		view.AddComponent<CinemachineBrain>().ChannelMask = channel;
		var follower = Piece(name + "Follower", rig.transform, playerObject.transform.position);
		playerCamera.follower = follower.transform;
		var orbit = Piece(name + "Orbit", rig.transform, Vector3.zero);
		var orbitCamera = orbit.AddComponent<CinemachineCamera>();
		orbitCamera.Follow = follower.transform;
		orbitCamera.OutputChannel = channel;
		playerCamera.orbitalFollow = orbit.AddComponent<CinemachineOrbitalFollow>();
		var aimPoint = Piece(name + "AimPoint", rig.transform, playerObject.transform.position + new Vector3(0, 1, 0));
		playerCamera.aimPoint = aimPoint.transform;
		var aim = Piece(name + "AimCamera", rig.transform, aimPoint.transform.position);
		aim.SetActive(false);
		var aimCamera = aim.AddComponent<CinemachineCamera>();
		aimCamera.Follow = aimPoint.transform;
		aimCamera.OutputChannel = channel;
		aim.AddComponent<CinemachineRotateWithFollowTarget>();
		playerCamera.aimCamera = aim;
		playerCamera.aimLayer = (1 << 0) | (1 << CharacterLayer);
		var aimCanvas = new GameObject(name + "AimCanvas", typeof(RectTransform));
		aimCanvas.transform.SetParent(rig.transform, false);
		aimCanvas.SetActive(false);
		var crosshair = new GameObject(name + "Crosshair", typeof(RectTransform));
		crosshair.transform.SetParent(aimCanvas.transform, false);
		crosshair.AddComponent<TextMeshProUGUI>().text = "+";
		playerCamera.aimCanvas = aimCanvas;
		player.myCamera = playerCamera;
		return player;
	}

	/// <summary>Sets a serialized private field, as the inspector does.</summary>
	static void SetPlayerField(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}
