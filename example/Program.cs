// The example plays the part of the game's three scene files and of the player: each scene builds
// the objects that its script reads and fills the script's fields, and typed commands press keys,
// press buttons, pick from dropdowns, let time pass and look at objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the game from the console: AddScenes registers one builder per scene, and Execute turns
/// each typed line into frames of game time, a key press, a dropdown pick, a look at an object, or
/// a call to a public method of the current scene's script.
/// </summary>
public static class Program
{
	/// <summary>Key names in key order: seven white keys, then five black ones.</summary>
	public static readonly string[] US = { "C", "D", "E", "F", "G", "A", "B", "C#", "D#", "F#", "G#", "A#" };
	public static readonly string[] EU = { "Do", "Re", "Mi", "Fa", "Sol", "La", "Si", "Do#", "Re#", "Fa#", "Sol#", "La#" };

	/// <summary>The current scene's script, whose public methods the buttons call.</summary>
	public static MonoBehaviour script;

	/// <summary>
	/// Scenes must be registered before Engine.Start, which builds the first scene by name at once;
	/// the loop ends on Application.Quit or at the end of input.
	/// </summary>
	public static void Main()
	{
		AddScenes();
		Engine.Start("Splash");
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) Execute(line);
		// The engine writes the preferences when the game closes.
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The first word picks the command and the second, if any, is its argument; a command missing
	/// its second word fails on words[1] and, like every failure here, prints an error line while
	/// the loop goes on.
	/// </summary>
	public static void Execute(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		try
		{
			switch (words[0])
			{
			case "wait":
				// Invariant culture reads 0.5 the same whatever the machine's locale; Engine.Wait
				// rounds seconds to whole frames of 0.02 s, so wait 4.7 runs 235 frames.
				Engine.Wait(double.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "key":
				Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
				break;
			case "pick":
				var dropdown = Find(words[1]).GetComponent<Dropdown>() ?? throw new ArgumentException(words[1] + " is no dropdown");
				// Setting the value inside Engine.Run puts off any scene load the change asks for
				// until the change returns; picking the value already chosen does nothing.
				Engine.Run(() => dropdown.value = int.Parse(words[2]));
				break;
			case "look":
				Look(Find(words[1]));
				break;
			default:
				var method = script.GetType().GetMethod(words[0]) ?? throw new ArgumentException("unknown command " + words[0]);
				// A method with parameters gets one argument from the second word: an int when it
				// parses, as with IncrementLevel 1, or else the object of that name, as with
				// pressKey Key3, which passes the GameObject Key3.
				object[] args = method.GetParameters().Length == 0 ? null : new[] { int.TryParse(words[1], out int n) ? n : (object)Find(words[1]) };
				Engine.Run(() => method.Invoke(script, args));
				break;
			}
		}
		catch (Exception e)
		{
			// MethodInfo.Invoke wraps what the script throws in a TargetInvocationException, so
			// the inner message is the one printed.
			Console.WriteLine("error: " + (e.InnerException ?? e).Message);
		}
	}

	private static GameObject Find(string name)
	{
		return Engine.Find(name) ?? throw new ArgumentException("no object " + name);
	}

	private static void Look(GameObject o)
	{
		var parts = new List<string> { o.name, o.activeSelf ? "shown" : "hidden", "at " + o.transform.position };
		var renderer = o.GetComponent<SpriteRenderer>();
		if (renderer != null) parts.Add("colour " + renderer.color + ", sprite " + renderer.sprite?.name);
		var image = o.GetComponent<Image>();
		if (image != null) parts.Add("sprite " + image.sprite?.name);
		var text = o.GetComponent<Text>();
		if (text != null) parts.Add("text \"" + text.text + "\", letters at x " + string.Join(" ", LetterX(text)));
		Console.WriteLine(string.Join(", ", parts));
	}

	/// <summary>The left edge of each letter of a Text's mesh; a '\n' has a quad but no letter.</summary>
	public static IEnumerable<float> LetterX(Text text)
	{
		// Each character owns six triangle indexes, two triangles of one quad, and the first
		// points at the quad's top-left vertex, whose x is the letter's left edge; this holds
		// while the mesh keeps that order. The 6*i bound stops early when the mesh has fewer quads
		// than the text has characters. Centred "Sol" with no mesh effect gives -15, -5 and 5.
		for (int i = 0; i < text.text.Length && 6 * i < text.mesh.triangles.Count; i++)
			if (text.text[i] != '\n') yield return text.mesh.vertices[text.mesh.triangles[6 * i]].x;
	}

	/// <summary>
	/// The constructor adds the object to the current scene's list; hiding it while a scene is
	/// built prints nothing, because logging is off then.
	/// </summary>
	private static GameObject Make(string name, bool shown = true)
	{
		var o = new GameObject(name);
		o.SetActive(shown);
		return o;
	}

	private static T Add<T>(string name, bool shown = true) where T : Component
	{
		return Make(name, shown).AddComponent<T>();
	}

	private static Sprite[] Sprites(string name, int count)
	{
		return Enumerable.Range(1, count).Select(i => new Sprite(name + " " + i)).ToArray();
	}

	private static AudioClip[] Clips(string name, IEnumerable<string> which)
	{
		return which.Select(w => new AudioClip(name + " " + w)).ToArray();
	}

	/// <summary>
	/// Each builder runs inside Engine.Load after the last scene's objects and timers are dropped
	/// and before Awake and Start, so every field is filled before the script first runs; setting
	/// script last points the commands at the new scene.
	/// </summary>
	public static void AddScenes()
	{
		Engine.AddScene("Splash", () => {
			var splash = Make("SplashScreen").AddComponent<SplashScreen>();
			splash.logo = Add<SpriteRenderer>("Logo");
			splash.logo.sprite = new Sprite("logo");
			script = splash;
		});

		Engine.AddScene("Menu", () => {
			var menu = Make("MenuScreen").AddComponent<MenuScreen>();
			menu.menuButtons = Make("MenuButtons", false);
			menu.menuBackground = Make("MenuBackground", false);
			menu.themeButtons = Make("ThemeButtons", false);
			menu.themeBackground = Make("ThemeBackground", false);
			menu.gameButtonsNotes = Make("GameModeButtons", false);
			menu.champButtonsNotes = Make("ChampionshipButtons", false);
			menu.levelButtons = Make("LevelButtons", false);
			menu.levelBackground = Make("LevelBackground", false);
			menu.themeBackgroundSprites = new[] { Make("FarmBackground", false), Make("FantasyBackground", false) };
			menu.levelButtonsSprites = new[] { Make("FarmLevelButtons", false), Make("FantasyLevelButtons", false) };
			menu.gameScreen = Add<SpriteRenderer>("GameScreen");
			menu.KidsNotesGameScreen = new Sprite("game screen");
			menu.clouds = Make("Clouds");
			script = menu;
		});

		Engine.AddScene("ScoreGame", () => {
			var game = Make("Game").AddComponent<Game>();
			game.gameObject.AddComponent<AudioSource>();
			// Clip arrays follow the key order of US and EU, so the clip for key i+1 is at index
			// i: Key1 plays piano C.
			game.audio_piano = Clips("piano", US);
			game.audio_keys_us1 = Clips("voice", US);
			game.audio_keys_eu1 = Clips("voice", EU);
			game.audio_errs = Clips("error voice", new[] { "1", "2", "3" });
			game.audio_success = Clips("success voice", new[] { "1", "2", "3" });
			game.success_game_voice = new AudioClip("level done voice");
			game.giggle_voice = new AudioClip("giggle");

			// Tunes gets no options, so a pick leaves its caption as it is and only calls
			// onTuneSelection; it starts hidden.
			var tunes = Add<Dropdown>("Tunes", false);
			tunes.captionText = Add<Text>("TuneCaption");
			tunes.onValueChanged = game.onTuneSelection;
			game.tuneDropdown = tunes.gameObject;
			game.PreferencePanel = Make("Preferences", false);
			game.nameStdDropList = Add<Dropdown>("NamingStandard");
			game.nameStdDropList.options.Add(new Dropdown.OptionData { text = "US" });
			game.nameStdDropList.options.Add(new Dropdown.OptionData { text = "EU" });
			game.nameStdDropList.onValueChanged = game.OnSelectNameStandard;

			game.tutorialObject = Make("KeyNames", false);
			game.tutorialTexts2 = Enumerable.Range(1, 12).Select(i => Add<Text>("KeyName" + i)).ToArray();
			game.errors_img = new[] { new Sprite("error free"), new Sprite("error marked") };
			game.errors = Enumerable.Range(1, 3).Select(i => Add<Image>("Error" + i)).ToArray();
			foreach (var error in game.errors) error.sprite = game.errors_img[0];
			game.counter_text = Add<Text>("NoteCount");
			game.score_text = Add<Text>("Score");
			game.findNote_text = Add<Text>("NoteName");
			// Font size does not change this Text's mesh, which gives each character a fixed
			// advance of 10; MiddleCenter centres each line on x 0 before the LetterSpacing effect
			// runs.
			game.findNote_text.fontSize = 40;
			game.findNote_text.alignment = TextAnchor.MiddleCenter;
			game.findNote_text.gameObject.AddComponent<LetterSpacing>().spacing = 10;

			// GameObjects here have no parents, so hiding ProgressBar hides none of the steps;
			// only its own shown flag changes.
			var progressBar = Make("ProgressBar");
			// Steps 0 to 14 stand one unit apart from x -7 to 7 on y -3; the jumper starts one
			// unit above Step0, and the tests expect it at the x of Step h after hit h.
			game.steps = Enumerable.Range(0, 15).Select(i => Add<SpriteRenderer>("Step" + i)).ToArray();
			game.steps_sprites = new[] { new Sprite("step"), new Sprite("step done") };
			for (int i = 0; i < 15; i++) {
				game.steps[i].transform.position = new Vector3(i - 7, -3);
				game.steps[i].sprite = game.steps_sprites[0];
			}
			game.jumper = Make("Jumper").transform;
			game.jumper.position = new Vector3(-7, -2);

			game.white_key_normal = new Sprite("white key");
			game.white_key_selected_false = new Sprite("white key wrong");
			game.black_key_normal = new Sprite("black key");
			game.black_key_pressed = new Sprite("black key pressed");
			game.keysButtons = Enumerable.Range(1, 12).Select(i => {
				var key = Add<Image>("Key" + i);
				key.sprite = i <= 7 ? game.white_key_normal : game.black_key_normal;
				return key.gameObject;
			}).ToArray();

			game.noteCounter = Add<Animator>("NoteCounter").gameObject;
			game.scoreCounter = Add<Animator>("ScoreCounter").gameObject;
			game.bonusClef = Add<Animator>("BonusClef").gameObject;
			game.dancingClef = Add<Animator>("DancingClef").gameObject;
			game.bestScorePanel = Make("BestScorePanel", false);
			game.bestScoreValue = Add<Text>("BestScore");

			game.recordingButton = Add<Image>("RecordButton");
			game.recordingButtonSprites = new[] { new Sprite("record button recording"), new Sprite("record button") };
			game.playlistButton = Add<Image>("PlaylistButton");
			game.playlistButtonSprites = new[] { new Sprite("playlist button open"), new Sprite("playlist button") };
			game.freestyleObjects = new[] { game.recordingButton.gameObject, game.dancingClef, game.playlistButton.gameObject };

			var errors = Make("Errors");
			game.campaignObjects = new[] { game.noteCounter, game.scoreCounter, game.findNote_text.gameObject, Make("ReplayButton"),
				errors, progressBar, game.jumper.gameObject, Add<Image>("Countdown").gameObject };
			game.nonChampObjects = new[] { errors, progressBar, game.jumper.gameObject };
			game.countdownNumbers = Sprites("countdown", 5);

			game.sceneBackground = Add<SpriteRenderer>("Background");
			game.scenesBackground = new[] { new Sprite("farm background"), new Sprite("fantasy background") };
			game.sceneCharacter = Add<SpriteRenderer>("Character");
			game.scenesFarmCharacters = Sprites("farm character", 5);
			game.scenesFantasyCharacters = Sprites("fantasy character", 5);
			game.scoreFarmCharacters = Sprites("farm character on key", 5);
			game.scoreFantasyCharacters = Sprites("fantasy character on key", 5);
			game.appDialogs = new[] { Make("FailureDialog", false), Make("SuccessDialog", false), Make("DialogButtons", false) };
			script = game;
		});
	}
}
