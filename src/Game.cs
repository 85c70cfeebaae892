/*
 * Runs a note-recognition mini-game scene in Unity. Start reads the mode, theme, level, naming
 * standard and best score from PlayerPrefs, then sets up the UI and sound clips. Outside freestyle
 * it shows a countdown and draws random target notes through delayed coroutines. Key presses
 * arrive in pressKey, which flashes the key, plays its clip and hands the hit or miss to
 * updateScoreMode; that either schedules the next note or ends the level through the dialogs.
 * Freestyle instead records presses and plays built-in or recorded tunes, with recordings kept in
 * PlayerPrefs as text through the nested Tune class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class Game : MonoBehaviour {

	/// <summary>
	/// Index into the naming standards below; 1 selects the EU names when no preference is stored.
	/// </summary>
	protected const int DEFAULT_NOTE_NAMING_STD =1;
	private const int DEFAULT_VOICE = 2;

	/// <summary>
	/// Game mode ids stored under GAME_MODE. SetGameElements treats every value below
	/// FREESTYLE_MODE_GAME as campaign or championship. The ear modes play piano clips and hide the
	/// note name.
	/// </summary>
	public const int CAMPAIGN_MODE_GAME_NOTE = 1;
	public const int CAMPAIGN_MODE_GAME_EAR = 2;
	public const int CHAMPIONSHIP_MODE_NOTE = 3;
	public const int CHAMPIONSHIP_MODE_EAR = 4;
	public const int FREESTYLE_MODE_GAME = 5;

	public const string GAME_SCENE_PIANO = "PianoGame";
	public const string GAME_SCENE_SCORE = "ScoreGame";
	public const string GAME_SCENE = "ScoreGame";
	/// <summary>
	/// Number of hits that finish a non-championship level. It is also the highest index
	/// animateProgressBar marks, so steps needs at least 15 entries.
	/// </summary>
	public const int NUM_OF_NOTES_PER_LEVEL = 14;


	public const int VOICE_FAIRY = 1;
	public const int VOICE_DODO = 2;

	/// <summary>
	/// Values of PREF_NOTE_NAMING_STD and of the naming dropdown. SetNameStdComponents handles only
	/// 0 and 1, so 2 leaves the current names and clips as they are.
	/// </summary>
	public const int US_NAME_STD = 0;
	public const int EU_NAME_STD = 1;
	public const int EU_SO_TI_NAME_STD = 2;

	private const string HIDDEN_NOTE_NAME = "***";
	/// <summary>
	/// Mistakes that fail a non-championship level, and the period of the growing championship
	/// penalty in handleUserMistake.
	/// </summary>
	private const int MAX_ERR_DEFAULT = 3;
	/// <summary>
	/// Highest level; IncrementLevel returns to the menu instead of going past it. Level n offers
	/// the first n + 2 notes, so level 5 uses all seven.
	/// </summary>
	private const int MAX_LEVEL = 5;
	#region game parameters

	//keys id
	private const int CHORD = 0;
	/// <summary>
	/// Note lengths in milliseconds at SPEED_FACTOR 1, matching the second column of the song
	/// tables; updateSongList gives the last recorded note QUARTER.
	/// </summary>
	private const int SIXTEENTH = 100;
	private const int EIGHTH = 200;
	private const int QUARTER = 400;
	private const int HALF = 800;
	private const int WHOLE = 1600;
	/// <summary>
	/// 0-based key indices used in the first column of the song tables; PlayTune adds 1 before
	/// passing them to PlayNote.
	/// </summary>
	private const int DO = 0;
	private const int RE = 1;
	private const int MI = 2;
	private const int FA = 3;
	private const int SOL = 4;
	private const int LA = 5;
	private const int SI = 6;


	//parameters

	private const int DELAY_ANIMATION = 250;
	/// <summary>
	/// Multiplies every gap in PlayTune; 1 keeps the table values as milliseconds.
	/// </summary>
	private const float SPEED_FACTOR = 1f;
	#endregion
	// Global static constants
	public const string LEVEL_SELECTED = "level_selected" ;
	public const string PREF_GAME_DIFFICULTY = "game_difficulty";
	public const string PREF_GAME_VOICE = "voice_selection";
	public const string PREF_INTERACTIVE_TUTORIAL = "interactive_tutorial";
	public const string PREF_NOTE_NAMING_STD = "note_name_std";
	public const string BEST_SCORE = "best_score";
	public const string GAME_ID = "game_id";
	public const string GAME_MODE = "gamemode";
	public const int LEVEL_SELECTED_DEFAULT = 1;
	public const string THEME_SELECTED = "themeselected";
	public const int THEME_SELECTED_DEFAULT = 1;
	public const int GAME_MODE_DEFAULT = CAMPAIGN_MODE_GAME_NOTE;
	public const string TUNE_RECORDER = "myTune";
	/// <summary>
	/// Position of the recorded tune in songList and songListNames; PlayTune rebuilds that entry
	/// before reading it.
	/// </summary>
	private const int RECORDED_SONG_IDX = 3;

	private AudioSource audioSource;
	protected UnityEngine.AudioClip[] audio_keys;
	public UnityEngine.AudioClip[] audio_piano;
	public UnityEngine.AudioClip[] audio_keys_eu1;
	public UnityEngine.AudioClip[] audio_keys_us1;
	public UnityEngine.AudioClip[] audio_errs;
	public UnityEngine.AudioClip[] audio_success;
	public UnityEngine.AudioClip success_game_voice;
	public UnityEngine.AudioClip giggle_voice;



	private System.Random rand;
	/// <summary>
	/// Toggled by RecordTune; while true, each key press is appended by handleRecording.
	/// </summary>
	private bool isRecording = false;
	/// <summary>
	/// Set by PlayTune and cleared by the final PlayNote(-1) coroutine, so a second PlayTune call
	/// is ignored until then.
	/// </summary>
	private bool isPlaying = false;
	/// <summary>
	/// True from a correct answer until the next RandNote runs. This blocks key presses in the
	/// scored modes, so one note can't be scored twice.
	/// </summary>
	private bool isNoteHandled = false;
	/// <summary>
	/// Millisecond clock value of the previous recorded press, or of the moment recording started.
	/// </summary>
	private long lastRecordingNoteTime;
	/// <summary>
	/// Recorded 0-based key indices, and the gaps in milliseconds between consecutive presses;
	/// weightList holds one entry fewer.
	/// </summary>
	private List<int> noteList = new List<int>();
	private List<int> weightList = new List<int>();

	//DROP DOWN LIST
	public GameObject tuneDropdown = null;
	public GameObject PreferencePanel = null;
	public Dropdown nameStdDropList = null;
	private int selectedTuneId = 0;
	/// <summary>
	/// Built-in tunes plus the recorded one, in dropdown order. The last slot holds the static
	/// recordedSong, which is null until updateSongList fills it.
	/// </summary>
	private int[][,] songList = new int [][,] {doremiSong, twinkleSong, chordSong,recordedSong};
	private List<string> songListNames = new List<string>(new string[]{"Do Re Mi","Twinkle", "Chord", "Recorded"});

	/// <summary>
	/// Each row is {key index, milliseconds until the next row starts}. A 0 makes the next row
	/// sound together with this one, as with the FA row before the final RE.
	/// </summary>
	private static int[,] doremiSong = new int[,]{
		{DO, 1200},
		{RE, 400},
		{MI, 1200},
		{DO, 400},
		{MI, 800},
		{DO, 800},
		{MI, 1600},
		{RE, 1200},
		{MI, 400},
		{FA, 400},
		{FA, 400},
		{MI, 400},
		{RE, 400},
		{FA, 0},
		{RE, 2400}
	};

	private static int[,] twinkleSong = new int[,]{
		{DO, 400},
		{DO, 400},
		{SOL, 400},
		{SOL, 400},
		{LA, 400},
		{LA, 400},
		{SOL, 800},
		{FA, 400},
		{FA, 400},
		{MI, 400},
		{MI, 400},
		{RE, 400},
		{RE, 400},
		{DO, 800}
	};

	/// <summary>
	/// Rows with a 0 gap form two-note chords: FA and SOL start together, and the next pair follows
	/// 400 ms later.
	/// </summary>
	private static int[,] chordSong = new int[,]{
		{FA, 0},
		{SOL, 400},
		{FA,0},
		{SOL, 400},
		{FA, 0},
		{SOL, 400},
		{FA,0},
		{SOL, 400},
		{FA,0},
		{SOL, 400},
		{FA,0},
		{SOL, 400},
		{MI,0},
		{SOL, 400},
		{MI,0},
		{SOL, 400},
		{MI,0},
		{SOL, 400},
		{MI,0},
		{SOL, 400},
		{MI,0},
		{SOL, 400},
		{MI,0},
		{SOL, 400},
		{RE, 0},
		{SI, 400},
		{RE, 0},
		{SI, 400},
		{RE, 0},
		{SI, 400},
		{RE,0},
		{SI, 400},
		{MI,0},
		{LA, 400},
		{RE, 0},
		{SI, 400},
		{DO, 1600}
	};
	#region UI elements

	#region Notes strings
	/// <summary>
	/// Set by SetNameStdComponents to one of the seven-name arrays and indexed by currNote - 1.
	/// </summary>
	protected string[] noteNames; //active notes naming standard
	protected string[] tutorialNotesTexts;

	protected string[] noteNamesEU = new string[]{"Do", "Re", "M i", "Fa", "Sol", "La", "Si"};
	protected string[] noteNamesUS = new string[]{"C", "D", "E", "F", "G", "A", "B"};
	/// <summary>
	/// Twelve labels, the seven naturals and then five sharps, copied one by one into
	/// tutorialTexts2; that array must not have more entries than this.
	/// </summary>
	protected string[] tutorialNotesTextsEU = new string[]{"Do", "Re", "M i", "Fa", "Sol", "La", "Si","Do#", "Re#", "Fa#", "Sol#", "La#"};
	protected string[] tutorialNotesTextsUS = new string[]{"C", "D", "E", "F", "G", "A","B","C#", "D#", "F#", "G#", "A#"};
	#endregion
	//UI elements

	public UnityEngine.UI.Text[] tutorialTexts;
	public UnityEngine.UI.Text[] tutorialTexts2;
	public UnityEngine.UI.Image[] errors;
	public Sprite[] errors_img;
	public Text counter_text;
	public Text findNote_text;
	public Text score_text;

	/// <summary>
	/// Correct answers in this level; drives the counter text, the progress bar and the 14-note
	/// completion check.
	/// </summary>
	private int counter = 0;
	private int score = 0;
	/// <summary>
	/// Consecutive hits since the last mistake; -1 means no streak yet, and it is set back to -1
	/// after each mistake.
	/// </summary>
	private int hitCntr = -1;
	/// <summary>
	/// Mistakes since the scene loaded; resetGameScore leaves it unchanged.
	/// </summary>
	private int errCntr = 0;
	private Animator noteCounterAnimator;
	private Animator scoreCounterAnimator;
	private Animator bonusClefAnimator;
	private Animator dancingClefAnimator;

	public SpriteRenderer[] steps;
	public Sprite[] steps_sprites;


	public Transform jumper;

	/// <summary>
	/// SetGameElements replaces white_key_selected_true with the level's score character, so
	/// correct white keys and tune playback show that sprite.
	/// </summary>
	public Sprite white_key_selected_true, white_key_selected_false, white_key_normal, white_key_pressed, black_key_pressed,black_key_normal;


	public GameObject tutorialObject;

	public GameObject noteCounter;
	public GameObject scoreCounter;
	public GameObject bonusClef;
	public GameObject dancingClef;
	public GameObject bestScorePanel;
	public Text bestScoreValue = null;

	//FREESTYLE

	public GameObject[] freestyleObjects;

	public GameObject[] campaignObjects;
	public GameObject[] nonChampObjects;

	private bool isChampionship = false;
	public Sprite[] countdownNumbers;
	/// <summary>
	/// Countdown images that also play a note clip; StartGame shows countdown + 2 images in total.
	/// </summary>
	private int countdown = 3;

	//FEEDBACK AND PROGRESS
	public SpriteRenderer sceneBackground;
	public Sprite[] scenesBackground;
	public SpriteRenderer sceneCharacter;
	public Sprite[] scenesFarmCharacters;
	public Sprite[] scenesFantasyCharacters;
	private Sprite[] scenesCharacter;
	public GameObject[] appDialogs;
	private Sprite[] scoreCharacters;
	public Sprite[] scoreFarmCharacters;
	public Sprite[] scoreFantasyCharacters;

	//HELP
	public Sprite[] recordingButtonSprites;
	public UnityEngine.UI.Image recordingButton;
	public Sprite[] playlistButtonSprites;
	public UnityEngine.UI.Image playlistButton;
	public GameObject[] keysButtons;
	private List<GameObject> keysButtonsList;

	#endregion

	// GAME PARAMETERS

	private int currNote = -1;
	/// <summary>
	/// currId is the 1-based id of the last pressed key, or 0 if the object isn't in keysButtons.
	/// currNote above is the 1-based target; it is -1 before the first RandNote and stays -1 in
	/// freestyle, where no note is drawn.
	/// </summary>
	private int currId = 1;
	private int gameSelected;
	private int themeSelected;
	private int levelSelected;
	private int nameStandard;

	/// <summary>
	/// Rebuilt from noteList and weightList by updateSongList. Because it is static, it is shared
	/// by every Game instance and kept across scene loads.
	/// </summary>
	private static int[,] recordedSong;
	private int bestScore;
	/// <summary>
	/// Rotating indices into audio_errs and audio_success, advanced by RandVoice.
	/// </summary>
	private int nextErrId;
	private int nextErrCongratId;

	public void Start()
	{
		audioSource = gameObject.GetComponent<AudioSource>();

		// Settings come from PlayerPrefs, which IncrementLevel, setBestScore and
		// SetNameStdComponents write; missing keys fall back to the defaults above.
		gameSelected = PlayerPrefs.GetInt(GAME_MODE, GAME_MODE_DEFAULT);
		themeSelected = PlayerPrefs.GetInt(THEME_SELECTED,THEME_SELECTED_DEFAULT);
		levelSelected = PlayerPrefs.GetInt(LEVEL_SELECTED,LEVEL_SELECTED_DEFAULT);
		nameStandard = PlayerPrefs.GetInt(PREF_NOTE_NAMING_STD,DEFAULT_NOTE_NAMING_STD);
		bestScore = PlayerPrefs.GetInt(BEST_SCORE, 0);


		rand = new System.Random ();

		// Without a note counter, all game setup is skipped and only the fields read above are
		// set.
		if (noteCounter == null) {
			return;
		}

		noteCounterAnimator = noteCounter.GetComponent <Animator>();
		scoreCounterAnimator = scoreCounter.GetComponent <Animator>();
		bonusClefAnimator = bonusClef.GetComponent <Animator>();

		if (dancingClef != null) {
			dancingClefAnimator = dancingClef.GetComponent <Animator>();
		}


		SetGameElements();

		// SetGameElements runs before audio_keys is chosen, which is why SetNameStdComponents still
		// sees it as unset.
		resetGameScore();

		// Ear modes and freestyle play piano clips, and RandNote and SetNameStdComponents compare
		// audio_keys with audio_piano to hide the note name. Note modes use voiced names that
		// match the naming standard.
		switch(gameSelected)
		{
		case CAMPAIGN_MODE_GAME_EAR:
		case CHAMPIONSHIP_MODE_EAR:
		case FREESTYLE_MODE_GAME:
			audio_keys = audio_piano;
			break;

		case CAMPAIGN_MODE_GAME_NOTE:
		case CHAMPIONSHIP_MODE_NOTE:
			if (nameStandard == US_NAME_STD) {
				audio_keys = audio_keys_us1;
			} else {
				audio_keys = audio_keys_eu1;
			}
			break;


		}

		// Freestyle has no target note, so no countdown or RandNote is started.
		if (gameSelected != FREESTYLE_MODE_GAME) {
			StartGame ();
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Escape, which Unity also reports for the Android back button, returns to the menu.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			onBackPressed();
		}

	}

	private void SetGameElements()
	{		
		// The event is logged before any UI work, so it is sent even when appDialogs is unset and
		// the rest is skipped.
		Analytics.CustomEvent("gameStart", new Dictionary<string, object>
			{
				{ "game", "ScoreGame" },
				{ "theme", "Theme" + themeSelected },
				{ "gameType", "GameType" + gameSelected },
				{ "Level", "Level" + levelSelected}
			});
		if (appDialogs == null) {
			return;
		}
		// Dialogs 0 and 2 are opened together on failure in handleUserMistake, and 1 and 2 on
		// completion in updateScoreMode.
		appDialogs [0].SetActive(false);
		appDialogs [1].SetActive(false);
		appDialogs [2].SetActive(false);

		keysButtonsList = new List<GameObject> (keysButtons);

		//dropdown 
		Dropdown dropDown = tuneDropdown.GetComponent <Dropdown> ();
		// The options are rebuilt from songListNames, so each dropdown index matches the songList
		// index that PlayTune reads.
		dropDown.options.Clear ();
		foreach (var item in songListNames) {
			var data = new Dropdown.OptionData ();
			data.text = item;
			dropDown.options.Add (data);
		}

		dropDown.captionText.text = songListNames[dropDown.value];


		// Values 1 to 4 are the campaign and championship modes.
		if (gameSelected < FREESTYLE_MODE_GAME) {

			foreach (GameObject go in campaignObjects)
			{
				go.SetActive (true);
			}
			foreach (GameObject go in freestyleObjects)
			{
				go.SetActive (false);
			}

			if (gameSelected == CHAMPIONSHIP_MODE_EAR || gameSelected == CHAMPIONSHIP_MODE_NOTE) {
				isChampionship = true;

				foreach (GameObject go in nonChampObjects)
				{
					go.SetActive (false);
				}

				// Championship reuses the second freestyle object, hides the non-championship
				// objects and shows the stored best score.
				freestyleObjects [1].SetActive (true);
				bestScoreValue.text = bestScore + string.Empty;
				bestScorePanel.SetActive (true);
			} else {
				isChampionship = false;
				bestScorePanel.SetActive (false);
			}
		}
		else {
			foreach (GameObject go in freestyleObjects)
			{
				go.SetActive (true);
			}

			foreach (GameObject go in campaignObjects)
			{
				go.SetActive(false);
			}
		}
		// Theme 1 uses farm sprites, and any other theme uses fantasy sprites. Backgrounds are
		// indexed by theme - 1 and characters by level - 1, so level 3 of theme 2 gets
		// scenesBackground[1] and the third fantasy character.
		if (themeSelected == 1) {
			scenesCharacter = scenesFarmCharacters;
		} else {
			scenesCharacter = scenesFantasyCharacters;
		}

		sceneBackground.sprite = scenesBackground [themeSelected - 1];
		sceneCharacter.sprite = scenesCharacter [levelSelected-1];

		if (themeSelected == 1) {
			scoreCharacters = scoreFarmCharacters;
		} else {
			scoreCharacters = scoreFantasyCharacters;
		}
		white_key_selected_true = scoreCharacters [levelSelected - 1];


		SetNameStdComponents (nameStandard);

	}

	private void SetNameStdComponents(int stdId)
	{
		// Swaps the displayed names for the chosen standard. It also swaps the voiced clips,
		// unless the piano clips are in use for an ear mode or freestyle.
		if (stdId == US_NAME_STD) {
			noteNames = noteNamesUS;
			tutorialNotesTexts = tutorialNotesTextsUS;
			if (audio_keys != audio_piano)
			{
				audio_keys = audio_keys_us1;
			}
		} else if (stdId == EU_NAME_STD) {
			noteNames = noteNamesEU;
			tutorialNotesTexts = tutorialNotesTextsEU;
			if (audio_keys != audio_piano)
			{
				audio_keys = audio_keys_eu1;
			}
		}
		for (int i = 0; i < tutorialTexts2.Length; i++)
		{
			tutorialTexts2[i].text = tutorialNotesTexts[i];
		}
		// Refreshes the target's name when the player switches standard in the middle of a
		// question; ear modes keep the hidden text.
		if (audio_keys != audio_piano && currNote !=-1) {
			findNote_text.text = noteNames[currNote - 1];
		}

		// Saved at once, so the next scene load reads the same standard in Start.
		PlayerPrefs.SetInt (PREF_NOTE_NAMING_STD, stdId);
		PlayerPrefs.Save ();

		nameStdDropList.value = stdId;
	}

	public void onBackPressed(){

		Application.LoadLevel("Menu");
	}

	/// <summary>
	/// Indices are 1-based: 1 plays clips[0], and 0 or a negative value, such as currNote -1 or an
	/// unknown key, plays nothing.
	/// </summary>
	private void PlaySound(AudioClip[] clips, int index)
	{
		if (index > 0) {
			audioSource.PlayOneShot(clips[index-1]);
		}
	}

	private IEnumerator CountdownNumbers(int step, float delay)
	{
		// With countdown 3, steps 1 to 5 show countdownNumbers[0..4] at 0.5 s to 4.5 s, and only
		// steps 1 to 3 also play the first three note clips.
		yield return new WaitForSeconds(delay);
		campaignObjects[7].GetComponent <Image>().sprite = countdownNumbers[step-1];
		if (step <=countdown) {
			PlaySound(audio_keys, step);
		}
	}

	private IEnumerator RandNote(int noteRange, float delay)
	{
		yield return new WaitForSeconds(delay);
		// Draws again until the note differs from the previous target, so the same note never
		// comes twice in a row; with noteRange 3 and currNote 2, only 1 or 3 can result.
		int randNote = currNote;
		while (randNote == currNote)
		{
			randNote = rand.Next(1, noteRange + 1);
		}
		currNote = randNote;

		PlaySound(audio_keys, currNote);
		// Clearing isNoteHandled opens pressKey again for the new target.
		isNoteHandled = false;
		// Ear modes show HIDDEN_NOTE_NAME instead of the name.
		if (audio_keys != audio_piano) {
			findNote_text.text = noteNames[currNote - 1];
		} else {
			findNote_text.text = HIDDEN_NOTE_NAME;
		}
	}

	private IEnumerator RandVoice(int voiceType, float delay)
	{
		yield return new WaitForSeconds(delay);
		// Clips are chosen in turn, not at random: type 0 advances nextErrCongratId for a success
		// clip, and type 1 advances nextErrId for an error clip. With three clips, ids 0, 1, 2, 3
		// play clips 1, 2, 3, 1.
		int voiceId = 0;
		AudioClip[] audioVoice = null;
		 switch (voiceType) {
		 	case 0:
		 		audioVoice = audio_success;
				voiceId = nextErrCongratId++;
				 break;
		 	case 1:
				audioVoice = audio_errs;
				voiceId = nextErrId++;
				break;

		 }

		voiceId = voiceId % audioVoice.Length;
		// PlaySound is 1-based, hence the + 1.
		PlaySound(audioVoice, voiceId + 1);
	}

	private IEnumerator PlayNote(int noteId, float delay)
	{
		yield return new WaitForSeconds(delay);
		// -1 is the end marker that PlayTune schedules after the last note.
		if (noteId == -1)
		{
			//finished playing tune -> reset flag
			isPlaying = false;
			yield break;
		}
		PlaySound (audio_keys, noteId);

		//TOGGLE UI TO VISUALIZE THAT NOTE IS PLAYING
		Sprite newSprite = (noteId - 1 < 7) ? white_key_selected_true : black_key_pressed;
		Sprite origSprite = (noteId - 1 < 7) ? white_key_normal : black_key_normal;
		Image img = keysButtons[noteId - 1].GetComponent <Image>();
		img.sprite = newSprite;

		StartCoroutine(ResetKey (img, origSprite, 0.25f)); // reset to normal

	}

	private IEnumerator ResetKey(Image img, Sprite origSprite, float delay)
	{
		yield return new WaitForSeconds(delay);
		//reset keys
		img.sprite = origSprite;
	}

	private void StartGame()
	{
		int step = 1;
		for (; step <= countdown+2; step++) {
			StartCoroutine(CountdownNumbers(step, step - 0.5f));
		}
		// The loop leaves step at 6, so the first note comes at 4.7 s, just after the last
		// countdown image. The note range is levelSelected + 2.
		StartCoroutine(RandNote(levelSelected + 2, step - 1.3f)); //first note starts
	}

	private void setBestScore(int score)
	{
		// The value is stored without calling PlayerPrefs.Save here.
		PlayerPrefs.SetInt(BEST_SCORE, score);
		bestScore = score;
		bestScoreValue.text = bestScore + string.Empty;
		Analytics.CustomEvent ("newBestScore", new Dictionary<string, object> {{"Bestscore",bestScore}});

	}

	public void OnReplay()
	{
		// Before the first note, currNote is -1 and nothing plays.
		PlaySound(audio_keys,currNote);
		Analytics.CustomEvent ("replayNote", new Dictionary<string, object> {{"replayNote","NoteId"+currNote}});

	}

	private void updateScoreOnSuccess()
	{
		//handle success
		score += 10;

		counter++;

		// Blocks further presses until the next RandNote, including at level completion, when no
		// next note is scheduled.
		isNoteHandled = true;
		noteCounterAnimator.SetTrigger ("NoteFound");
		// hitCntr is only -1 or positive here, so this branch runs on every hit and restarts the
		// streak at 1 after a mistake.
		if (hitCntr == -1 || hitCntr > 0) {
			if (hitCntr == -1) {
				hitCntr = 0;
			}
			hitCntr++;

			if (!isChampionship) {
				animateProgressBar (counter);
			}


			// Every fourth consecutive hit adds a growing bonus: 50 at the 4th, 100 at the 8th,
			// 150 at the 12th. Four straight hits from zero give 40 + 50 = 90 points.
			if (hitCntr % 4 == 0) {

				scoreCounterAnimator.SetTrigger ("NoteFound");
				bonusClefAnimator.SetTrigger ("GiveBonus");
				score += 50 * (hitCntr / 4);
				StartCoroutine(RandVoice(0, 0.3f));


			}
		}
		// Change the Score on text
		score_text.text = score + string.Empty;
		counter_text.text = counter+ string.Empty;
	}

	private void handleUserMistake()
	{
		// Freestyle is never scored.
		if (gameSelected == FREESTYLE_MODE_GAME) {
			return;
		}
		errCntr++;
		StartCoroutine(RandVoice(1, 0.3f));

		// Championship costs 10 points per mistake, and more on every third one: the 3rd costs 10,
		// the 6th 20, the 9th 30. The score never drops below 0.
		if (isChampionship) {
			//handle score regress
			if (errCntr % MAX_ERR_DEFAULT == 0) { //penalty 10 points for each 3 mistakes
				score -= 10 * (errCntr / MAX_ERR_DEFAULT);

			} else {
				score -= 10;
			}
			if (score < 0) {
				score = 0;
			}
			score_text.text = score + string.Empty;

		} else {
			// Only the first three mistakes mark an error icon, and the third opens dialogs 0 and
			// 2 and logs the failure. The target note stays the same, so the player can keep
			// trying.
			if (errCntr < MAX_ERR_DEFAULT+1) {
				errors[errCntr -1].sprite = errors_img[1];
			}
			if (errCntr == MAX_ERR_DEFAULT) {
				appDialogs [0].SetActive(true);
				appDialogs [2].SetActive(true);
				Analytics.CustomEvent("failedLevel", new Dictionary<string, object>
					{
						{ "gameType", "GameType" + gameSelected },
						{ "Level", "Level" + levelSelected}
					});
			}
		}
		// Any mistake breaks the bonus streak.
		hitCntr = -1;
	}

	public void resetGameScore() {
		// Resets only the score, the counter, their texts, the progress bar and the three error
		// icons; hitCntr and errCntr keep their values.
		if (gameSelected == FREESTYLE_MODE_GAME) {
			return;
		}
		score = 0;
		counter = 0;
		counter_text.text = 0+string.Empty;
		score_text.text = 0+string.Empty;

		animateProgressBar (0);

		for (int i = 0; i < MAX_ERR_DEFAULT; i++) {
			errors[i].sprite = errors_img[0];
		}
	}

	public void updateScoreMode(bool isSuccess)
	{
		if (isSuccess) {
			//record max score
			updateScoreOnSuccess();
			// The best score is raised in every scored mode, not only championship, and it is
			// written before the level-end check.
			if (score > bestScore) {
				setBestScore(score);
			}

			// Deal with different game types
			if (counter == NUM_OF_NOTES_PER_LEVEL && !isChampionship) {
				appDialogs [1].SetActive(true);
				appDialogs [2].SetActive(true);
				audioSource.PlayOneShot(success_game_voice);
				Analytics.CustomEvent("completedLevel", new Dictionary<string, object>
					{
						{ "gameType", "GameType" + gameSelected },
						{ "Level", "Level" + levelSelected}
					});
			} else {
				// The next note comes after 1.5 s, which leaves time for the key flash and the
				// voice clip.
				StartCoroutine(RandNote(levelSelected + 2,1.5f));
			}
		} else {
			handleUserMistake();
		}

	}

	public void animateProgressBar(int stepId)
	{
		// 0 marks the first step and clears steps 1 to 13; 1 to 14 mark that step without clearing
		// the others; larger values change nothing. The jumper then moves sideways to the marked
		// step.
		if (stepId == 0) {
			steps[0].sprite = steps_sprites [1];
			for (int i = 1; i < NUM_OF_NOTES_PER_LEVEL; i ++) {
				steps[i].sprite = steps_sprites [0];
			}
		} else if (stepId <= NUM_OF_NOTES_PER_LEVEL) {
			steps[stepId].sprite = steps_sprites [1];
		} else {
			return;
		}

		jumper.position = new Vector3(steps[stepId].transform.position.x, jumper.position.y, jumper.position.z);
	}

	public void SetTutorial()
	{
		tutorialObject.SetActive(!tutorialObject.activeSelf);
		if (tutorialObject.activeSelf) {
			Analytics.CustomEvent ("TurnHelpOn", new Dictionary<string, object> {{"help","on"}});

		}

	}

	public void TogglePreferences()
	{
		PreferencePanel.SetActive(!PreferencePanel.activeSelf);
	}

	public void RecordTune ()
	{
		isRecording = !isRecording;
		// Starting a recording clears the previous one in memory. Stopping keeps noteList and
		// weightList, which updateSongList saves the next time the recorded tune is played.
		if (isRecording) {
			recordingButton.sprite = recordingButtonSprites [0];
			// Milliseconds, on the same clock as handleRecording.
			lastRecordingNoteTime = DateTime.Now.Ticks/10000;
			noteList.Clear();
			weightList.Clear();
			Analytics.CustomEvent ("recording", new Dictionary<string, object> {{"recording","true"}});


		} else {
			recordingButton.sprite = recordingButtonSprites [1];

		}
	}

	public void OpenPlayList ()
	{

		// The sprite is chosen from the state before the toggle: index 1 when the list is being
		// hidden, 0 when it is being shown.
		if (tuneDropdown.activeSelf) {
			playlistButton.sprite = playlistButtonSprites [1];
		} else {
			playlistButton.sprite = playlistButtonSprites [0];
		}
		tuneDropdown.SetActive(!tuneDropdown.activeSelf);
	}

	public void OnSelectNameStandard()
	{
		int stdId = nameStdDropList.value;
		SetNameStdComponents (stdId);
		Analytics.CustomEvent ("changeNameStd", new Dictionary<string, object> {{"NameStdId", stdId}});

	}

	//retrieve selected song when closing the dropdwon list
	public void onTuneSelection()
	{
		Dropdown dropDown = tuneDropdown.GetComponent <Dropdown> ();
		selectedTuneId = dropDown.value;

	}

	public void PlayTune ()
	{
		if (isPlaying) {
			return;
		}
		isPlaying = true;

		Analytics.CustomEvent ("playTune", new Dictionary<string, object> {{"tuneId", "tuneId"+ selectedTuneId}});
		// The recorded slot is rebuilt on every play, from the in-memory recording or from
		// PlayerPrefs when nothing has been recorded.
		if (selectedTuneId == RECORDED_SONG_IDX) {
			//read saved song
			updateSongList();
		}
		int[,] song = songList [selectedTuneId];
		int time = 0;
		for (int i = 0; i < song.GetLength (0); i++) {
			int noteId = song [i, 0];
			if (noteId != -1) {
				// Each row starts after the previous row's gap, so the last row's gap is never
				// read. For doremiSong, the first four notes start at 0, 1.2, 1.6 and 2.8 seconds.
				int noteTime = (i == 0) ? 0 : song [i - 1, 1];
				int displacement = (int) Math.Round (noteTime * SPEED_FACTOR);


				time += displacement;
				// Table keys are 0-based and PlayNote ids are 1-based.
				StartCoroutine (PlayNote (noteId+1, time / 1000f));
			}
		}

		// The end marker fires when the last note starts, so isPlaying clears without waiting for
		// that note's length.
		StartCoroutine (PlayNote (-1, time / 1000f));
	}

	private void updateSongList()
	{
		// An empty in-memory recording means the saved one is loaded; otherwise the recording
		// replaces the saved tune. A missing preference gives an empty Tune and a song with no
		// rows, so only the end marker plays.
		int tuneLength = noteList.Count;
		string myTune;


		//read favorite tune
		if (tuneLength == 0) {
			myTune = PlayerPrefs.GetString (TUNE_RECORDER);
			Tune favoriteTune = new Tune (myTune);
			// The loaded lists replace noteList and weightList, so a later call takes the saving
			// branch and writes the same tune back.
			noteList = favoriteTune.noteArray;
			weightList = favoriteTune.weightArray;
			tuneLength = noteList.Count;

		} else {
			Tune tune = new Tune (noteList, weightList);
			myTune = tune.ToString ();
			PlayerPrefs.SetString (TUNE_RECORDER, myTune);
			PlayerPrefs.Save ();
		}

		//update song list
		recordedSong = new int[tuneLength,2];
		for (int i = 0; i < tuneLength; i++) {
			recordedSong [i, 0] = noteList [i];
			// weightList is one shorter than noteList, so the last note gets QUARTER.
			if (i != tuneLength - 1) {
				recordedSong [i, 1] = weightList [i];
			} else {
				recordedSong [i, 1] = QUARTER;
			}
		}
		songList[RECORDED_SONG_IDX] = recordedSong;
	}

	public void pressKey(GameObject key)
	{

		//ignore input if supposed to play or currently playing a tune
		if (isNoteHandled || currNote == -1) {
			// In scored modes, presses are ignored before the first note and after a correct
			// answer until the next note; freestyle presses always go through.
			if (gameSelected != FREESTYLE_MODE_GAME) {
				return;
			}
		}
		// A key not in keysButtons gives 0, and then nothing plays.
		currId = keysButtonsList.IndexOf (key)+1;
		if (isRecording) {
			// Recorded as a 0-based key index, matching the song tables.
			handleRecording (currId - 1);
		}

		// In freestyle, currNote stays -1, so the press gets no feedback or scoring, only its
		// sound.
		if (currNote != -1) {
			Sprite img = (currId - 1 < 7) ? white_key_selected_true : black_key_pressed;
			// Black keys show the pressed sprite whether the answer is right or wrong; wrong white
			// keys show white_key_selected_false.
			Sprite errImg = (currId - 1 < 7) ? white_key_selected_false: black_key_pressed;
			Sprite origImg = (currId - 1 < 7) ? white_key_normal : black_key_normal;
			Image myImg = key.GetComponent <Image>();
			if (currId != -1 && currId == currNote) {
				myImg.sprite = img;
			} else {
				myImg.sprite = errImg;
			}
			StartCoroutine(ResetKey (myImg, origImg, 0.75f)); // reset to normal
		}

		PlaySound(audio_keys, currId);
		if (currNote != -1) {
			updateScoreMode(currId == currNote);
		}
	}


	private void handleRecording(int currId)
	{
		// The interval is the time since the previous press, or since recording started for the
		// first note. That first interval is not stored, so weightList stays one shorter than
		// noteList.
		// DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds.
		long now = DateTime.Now.Ticks / 10000;
		long storeInterval = now - lastRecordingNoteTime;
		lastRecordingNoteTime = now;
		noteList.Add(currId);
		if (noteList.Count != 1) {
			weightList.Add ((int)storeInterval);
		}
	}

	public void IncrementLevel(int delta)
	{
		// Reads the saved level rather than levelSelected. Delta 0 reloads the scene at the same
		// level, and stepping past MAX_LEVEL returns to the menu without saving.
		levelSelected = PlayerPrefs.GetInt(LEVEL_SELECTED, LEVEL_SELECTED_DEFAULT);
		if (delta > 0) {

			levelSelected += delta;
			if (levelSelected > MAX_LEVEL) {
				Application.LoadLevel("Menu");
				return;
			}
			PlayerPrefs.SetInt (LEVEL_SELECTED, levelSelected);
			PlayerPrefs.Save ();
		}
		Application.LoadLevel("ScoreGame");

	}
	public void TickleClef()
	{
		audioSource.PlayOneShot(giggle_voice);
		dancingClefAnimator.SetTrigger ("ToDance");
	}

	/// <summary>
	/// Holds a recording as note and gap lists and converts it to and from the text kept under
	/// TUNE_RECORDER; notes 0,4,4 with gaps 500,300 become "0,4,4#500,300".
	/// </summary>
	public class Tune
	{
		public List<int> noteArray;
		public List<int> weightArray;

		public Tune(List<int> noteList, List<int> weightList)
		{
			// The lists are copied, so later edits to noteList and weightList don't change the
			// Tune.
			noteArray = new List<int> (noteList);
			weightArray = new List<int> (weightList);
		}

		/* Let tune be a String of the form {note0, note1, note2.... "#", interval0,
		interval1, interval2, ....}. Returns a Tune. */
		public Tune(string tune)
		{
			noteArray = new List<int> ();
			weightArray = new List<int> ();
			// An empty string gives two empty lists.
			if (tune != string.Empty) {
				string[] bothArrays = tune.Split (new char[] { '#' });
				buildArrayFromString (bothArrays [0], noteArray);
				buildArrayFromString (bothArrays [1], weightArray);
			}
		}

		private void buildArrayFromString (string strArray, List<int> array)
		{
			string[] strMembers = strArray.Split (new char[] { ',' });
			int number;
			foreach (string strMember in strMembers) {
				// A part that fails to parse, such as the empty gap part of the one-note tune
				// "3#", is added as 0, because TryParse sets number to 0 on failure.
				int.TryParse (strMember, out number);
				array.Add (number);
			}
		}

		private string buildStringFromArray (List<int> array)
		{
			string arrayToStr = string.Empty;

			// Values are joined with commas and no trailing separator; an empty list gives an
			// empty string.
			for (int i = 0; i < array.Count; i++) {
				arrayToStr += array [i];
				if (i < array.Count-1) {
					arrayToStr += ",";
				}
			}
			return arrayToStr;
		}

		/* Returns a string of the form {note0, note1, note2.... "#", interval0,
		interval1, interval2, ....}. */
		public override string ToString()
		{
			string tuneAsString = buildStringFromArray (noteArray);
			tuneAsString += "#";
			tuneAsString += buildStringFromArray (weightArray);
			return tuneAsString;
		}

	}


}
