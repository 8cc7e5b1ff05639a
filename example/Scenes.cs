// The scenes the game loads by name, built in code as a Unity scene would hold them. Art is a placeholder:
// named boxes and spheres.
using UnityEngine;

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
