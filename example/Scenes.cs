// The scenes the game loads by name, built in code as a Unity scene would hold them. Art is a placeholder:
// named boxes and spheres.
using UnityEngine;
using UnityEngine.Events;

public static partial class Scenes
{
	/// <summary>Layers as the scenes use them: walls and furniture stay on Default.</summary>
	public const int CharacterLayer = 8, RagdollLayer = 9;

	public static void Register()
	{
		LayerMask.SetLayerName(CharacterLayer, "Character");
		LayerMask.SetLayerName(RagdollLayer, "Ragdoll");
		EngineLoop.RegisterScene("StartScene", BuildStartScene);
		EngineLoop.RegisterScene("House", BuildHouse);
	}

	/// <summary>The live object of that name, an active one first.</summary>
	public static GameObject Find(string name)
	{
		GameObject found = null;
		foreach (GameObject go in EngineLoop.Objects)
		{
			if (go.name != name) continue;
			if (go.activeInHierarchy) return go;
			if (found == null) found = go;
		}
		return found;
	}

	/// <summary>The root of a prefab, built inactive so that no Awake runs before EngineLoop.MakeAsset.</summary>
	public static GameObject Prefab(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	/// <summary>A pooled effect prefab: a particle system that plays once for its lifetime.</summary>
	public static GameObject Effect(string name, float lifetime)
	{
		GameObject go = Prefab(name);
		var particles = go.AddComponent<ParticleSystem>();
		particles.loop = false;
		particles.startLifetime = lifetime;
		return EngineLoop.MakeAsset(go);
	}

	/// <summary>A bullet prefab for a Gun: it leaves the decal on what it hits, with the hit effect.</summary>
	public static Bullet BulletPrefab(string name, float lifeTimeSec, int obstaclesLayer, GameObject decal, GameObject hit)
	{
		GameObject go = Prefab(name);
		go.transform.localScale = Vector3.one * 0.1f;
		go.AddComponent<MeshRenderer>();
		var bullet = go.AddComponent<Bullet>();
		bullet.damage = 0.25f;
		bullet.force = 5;
		bullet.speed = 20;
		bullet.maxLifeTimeSec = lifeTimeSec;
		bullet.obstaclesLayer = obstaclesLayer;
		bullet.decalPrefab = decal;
		bullet.hitPrefab = hit;
		EngineLoop.MakeAsset(go);
		return bullet;
	}

	/// <summary>An entry of an AnimationEventsListener: the action runs when an event with that key comes.</summary>
	public static void AddEvent(AnimationEventsListener listener, string key, UnityAction action)
	{
		var entry = new String_Event { key = key, actions = new UnityEvent() };
		entry.actions.AddListener(action);
		listener.events.Add(entry);
	}

	/// <summary>A placeholder object: a named box (or, with a radius, a sphere) with a collider, or an empty
	/// point when size is zero.</summary>
	public static GameObject Piece(string name, Transform parent, Vector3 localPosition, Vector3 size = default(Vector3), float radius = 0)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		if (radius > 0)
		{
			go.AddComponent<MeshRenderer>();
			go.AddComponent<SphereCollider>().radius = radius;
		}
		else if (size != Vector3.zero)
		{
			go.transform.localScale = size;
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>();
		}
		return go;
	}
}
