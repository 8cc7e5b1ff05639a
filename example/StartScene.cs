// Builds the StartScene: StartScreen with its player figures, AudioManager with the click and music sounds, a free chime, the buttons, DropdownSample and ClickDebug.
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	static void BuildStartScene()
	{
		// AudioManager: built inactive so its Awake finds the sounds already listed.
		var audioRoot = new GameObject("AudioManager");
		audioRoot.SetActive(false);
		AudioManager audioManager = audioRoot.AddComponent<AudioManager>();

		var click = new GameObject("click");
		click.transform.SetParent(audioRoot.transform, false);
		AudioSource clickSource = click.AddComponent<AudioSource>();
		clickSource.clip = AudioClip.Create("click", 13230, 1, 44100, false);
		clickSource.playOnAwake = false;
		clickSource.volume = 0.8f;
		AudioObject clickSound = click.AddComponent<AudioObject>();
		clickSound.audioType = AudioObject.AudioType.Sound;
		clickSound.collapse = true;
		clickSound.collapseTime = 0.1f;
		audioManager.sounds.Add(clickSound);

		foreach (string track in new[] { "music-a", "music-b" })
		{
			var music = new GameObject(track);
			music.transform.SetParent(audioRoot.transform, false);
			AudioSource musicSource = music.AddComponent<AudioSource>();
			musicSource.clip = AudioClip.Create(track, 44100 * 30, 1, 44100, false);
			musicSource.playOnAwake = false;
			musicSource.loop = true;
			musicSource.volume = 0.6f;
			AudioObject musicSound = music.AddComponent<AudioObject>();
			musicSound.audioType = AudioObject.AudioType.Music;
			audioManager.sounds.Add(musicSound);
		}
		audioRoot.SetActive(true);

		// A free sound: on its first enable it registers itself with the AudioManager and plays where it stands.
		var chime = new GameObject("Chime");
		chime.SetActive(false);
		chime.transform.position = new Vector3(1, 2, 3);
		AudioSource chimeSource = chime.AddComponent<AudioSource>();
		chimeSource.clip = AudioClip.Create("chime", 8820, 1, 44100, false);
		chimeSource.playOnAwake = false;
		chimeSource.volume = 0.7f;
		chime.AddComponent<AudioObject>().playOnEnable = true;
		chime.SetActive(true);

		// The start screen with one figure per possible player; Start shows LevelManager.playersCount of them.
		var startScreen = new GameObject("StartScreen");
		StartScreen screen = startScreen.AddComponent<StartScreen>();
		screen.players = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			screen.players[i] = Piece("PlayerFigure" + (i + 1), startScreen.transform, new Vector3(-3 + 2 * i, 0.9f, 0), new Vector3(0.6f, 1.8f, 0.6f));
		}

		// The buttons: the host clicks one with `send StartScreen AddPlayer` and `send AddPlayerButton Play`.
		var canvas = new GameObject("Canvas", typeof(RectTransform));
		string[] buttonNames = { "AddPlayerButton", "RemovePlayerButton", "StartButton", "ExitButton" };
		for (int i = 0; i < buttonNames.Length; i++)
		{
			var button = new GameObject(buttonNames[i], typeof(RectTransform));
			button.transform.SetParent(canvas.transform, false);
			button.transform.localPosition = new Vector3(0, -60 * i, 0);
			button.AddComponent<Selectable>();
			button.AddComponent<PlayAudio>().soundID = "click";
			button.AddComponent<TextMeshProUGUI>().text = buttonNames[i].Replace("Button", "");
		}

		// The AudioManager's other calls (music, a delayed click, a click at a point), wired as UI events the host fires
		// with `send AudioEvents OnAnimationEvent <key>`.
		var audioEvents = new GameObject("AudioEvents");
		AnimationEventsListener audioListener = audioEvents.AddComponent<AnimationEventsListener>();
		AddEvent(audioListener, "music-a", () => AudioManager.PlayMusic("music-a"));
		AddEvent(audioListener, "music-b", () => AudioManager.PlayMusic("music-b"));
		AddEvent(audioListener, "stop-music", () => AudioManager.StopMusic());
		AddEvent(audioListener, "music-half", () => audioManager.MusicVolumeToPercent(0.5f, 1f));
		AddEvent(audioListener, "music-full", () => audioManager.MusicRecoverVolume());
		AddEvent(audioListener, "click-later", () => AudioManager.PlayAudio("click", 0.5f));
		AddEvent(audioListener, "click-at", () => AudioManager.PlayAudio("click", new Vector3(2, 0, 1)));

		// DropdownSample: its text and two dropdowns, the one with a placeholder starting with nothing chosen.
		var dropdownRoot = new GameObject("DropdownSample", typeof(RectTransform));
		var selectionText = new GameObject("SelectionText", typeof(RectTransform));
		selectionText.transform.SetParent(dropdownRoot.transform, false);
		TextMeshProUGUI selectionLabel = selectionText.AddComponent<TextMeshProUGUI>();
		var plainDropdown = new GameObject("DropdownWithoutPlaceholder", typeof(RectTransform));
		plainDropdown.transform.SetParent(dropdownRoot.transform, false);
		TMP_Dropdown withoutPlaceholder = plainDropdown.AddComponent<TMP_Dropdown>();
		var placeholderDropdown = new GameObject("DropdownWithPlaceholder", typeof(RectTransform));
		placeholderDropdown.transform.SetParent(dropdownRoot.transform, false);
		TMP_Dropdown withPlaceholder = placeholderDropdown.AddComponent<TMP_Dropdown>();
		withPlaceholder.SetValueWithoutNotify(-1);
		DropdownSample sample = dropdownRoot.AddComponent<DropdownSample>();
		SetStartField(sample, "text", selectionLabel);
		SetStartField(sample, "dropdownWithoutPlaceholder", withoutPlaceholder);
		SetStartField(sample, "dropdownWithPlaceholder", withPlaceholder);

		// ClickDebug logs the EventSystem's selection on each mouse release (action "Mouse0").
		var eventSystem = new GameObject("EventSystem");
		eventSystem.AddComponent<EventSystem>();
		new GameObject("ClickDebug").AddComponent<ClickDebug>();
	}

	/// <summary>Sets a serialized private field, as the inspector does.</summary>
	static void SetStartField(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}
