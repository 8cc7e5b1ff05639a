// The host: does the Unity player's part for the game's scripts. It builds the scenes in code, runs the
// frames and takes typed commands, one a line (see README), printing what a player would see and hear.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Program
{
	const float FrameTime = 1f / 60f;

	public static void Main()
	{
		Scenes.Register();
		EngineLoop.LoadSceneNow("StartScene");
		Console.WriteLine("StartScene opened. Commands: frames N, wait S, press A, release A, move X Y, look X Y, send OBJECT METHOD [ARG], show, quit");
		string line;
		while (!EngineLoop.quitRequested && (line = Console.ReadLine()) != null)
		{
			if (!Run(line.Trim(), Console.Out)) break;
		}
	}

	/// <summary>Runs one typed command; false when the host should stop.</summary>
	public static bool Run(string line, TextWriter output)
	{
		string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return true;
		float[] numbers;
		switch (parts[0])
		{
			case "frames":
				if (Numbers(parts, 1, output, out numbers)) RunFrames((int)numbers[0]);
				break;
			case "wait":
				if (Numbers(parts, 1, output, out numbers)) RunFrames(Mathf.CeilToInt(numbers[0] / FrameTime));
				break;
			case "press":
				if (Words(parts, 1, "an action name", output)) InputSystem.actions.FindAction(parts[1]).Press();
				break;
			case "release":
				if (Words(parts, 1, "an action name", output)) InputSystem.actions.FindAction(parts[1]).Release();
				break;
			case "move":
			case "look":
				if (Numbers(parts, 2, output, out numbers))
				{
					InputSystem.actions.FindAction(parts[0] == "move" ? "Move" : "Look").SetValue(new Vector2(numbers[0], numbers[1]));
				}
				break;
			case "send":
				if (Words(parts, 2, "an object name and a method", output)) Send(parts, output);
				break;
			case "show":
				output.Write(Show());
				break;
			case "quit":
				return false;
			default:
				output.WriteLine("Unknown command: " + parts[0]);
				break;
		}
		return !EngineLoop.quitRequested;
	}

	/// <summary>Reads the count numbers after the command; when one is missing or not a number, says so and answers false.</summary>
	static bool Numbers(string[] parts, int count, TextWriter output, out float[] numbers)
	{
		numbers = new float[count];
		for (int i = 0; i < count; i++)
		{
			if (parts.Length <= i + 1 || !float.TryParse(parts[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
			{
				output.WriteLine(parts[0] + " needs " + (count == 1 ? "a number" : count + " numbers") + ": " + string.Join(" ", parts));
				return false;
			}
		}
		return true;
	}

	/// <summary>Answers whether the command has count words after it; when it has fewer, says what it needs.</summary>
	static bool Words(string[] parts, int count, string needed, TextWriter output)
	{
		if (parts.Length > count) return true;
		output.WriteLine(parts[0] + " needs " + needed + ": " + string.Join(" ", parts));
		return false;
	}

	static void RunFrames(int count)
	{
		for (int i = 0; i < count && !EngineLoop.quitRequested; i++) EngineLoop.RunFrame(FrameTime);
	}

	static void Send(string[] parts, TextWriter output)
	{
		GameObject target = Scenes.Find(parts[1]);
		if (target == null)
		{
			output.WriteLine("No active object named " + parts[1]);
			return;
		}
		object argument = null;
		if (parts.Length > 3)
		{
			string text = string.Join(" ", parts, 3, parts.Length - 3);
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) argument = i;
			else if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) argument = f;
			else argument = text;
		}
		target.SendMessage(parts[2], argument);
	}

	/// <summary>What a player would see: the active objects with their positions, texts, playing sounds and
	/// particles, and each character's health.</summary>
	public static string Show()
	{
		var text = new StringBuilder();
		text.AppendLine("Scene " + EngineLoop.activeScene + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
		foreach (GameObject go in EngineLoop.Objects)
		{
			if (go.transform.parent == null && go.activeInHierarchy) ShowObject(go, 0, text);
		}
		return text.ToString();
	}

	static void ShowObject(GameObject go, int depth, StringBuilder text)
	{
		text.Append(' ', depth * 2).Append(go.name).Append(' ').Append(go.transform.position.ToString());
		foreach (TMP_Text label in go.GetComponents<TMP_Text>()) text.Append(" text \"").Append(label.text).Append('"');
		foreach (AudioSource source in go.GetComponents<AudioSource>())
		{
			if (source.isPlaying) text.Append(" sound ").Append(source.clip.name);
		}
		foreach (ParticleSystem particles in go.GetComponents<ParticleSystem>())
		{
			if (particles.isPlaying) text.Append(" particles");
		}
		foreach (Character_Base character in go.GetComponents<Character_Base>())
		{
			text.Append(" health ").Append(character.health.ToString("0.00", CultureInfo.InvariantCulture)).Append(character.IsLife ? "" : " dead");
			if (character is Player player && player.activeControl) text.Append(" in control");
		}
		foreach (Nicoplv.Characters.FaceAnimator face in go.GetComponents<Nicoplv.Characters.FaceAnimator>())
		{
			text.Append(" face ").Append(face.eye).Append('/').Append(face.mouth);
		}
		text.AppendLine();
		for (int i = 0; i < go.transform.childCount; i++)
		{
			GameObject child = go.transform.GetChild(i).gameObject;
			if (child.activeSelf) ShowObject(child, depth + 1, text);
		}
	}
}
