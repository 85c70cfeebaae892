/*
 * Drives the main menu as a chain of panels (main menu, themes, game modes, championship modes,
 * levels), each shown by toggling GameObjects on and off. Button handlers move forward, save each
 * choice to PlayerPrefs and record the current step in the static windowNum. onBackPressed, run on
 * Escape and at Start, steps back one panel. Because the step fields are static they keep their
 * values across scene loads, so Start can restore the panel the player left from.
 */
using UnityEngine;

public class MenuScreen : MonoBehaviour {

	public GameObject levelButtons;
	public GameObject[] levelButtonsSprites;
	public GameObject levelBackground;
	public GameObject menuButtons;
	public GameObject menuBackground;

	public GameObject gameButtons;
	public GameObject champButtons;

	public GameObject gameButtonsNotes;
	public GameObject champButtonsNotes;

	public GameObject themeButtons;
	public GameObject themeBackground;
	public SpriteRenderer themeSprite;
	public GameObject[]  themeBackgroundSprites;

	public SpriteRenderer gameScreen;
	public Sprite KidsNotesGameScreen;

	public static int levelSelected = 0;

	public GameObject clouds;
	private float countedTime = 0f;
	
	/// <summary>
	/// Current menu step, 1 to 6. Each handler sets the number whose case in onBackPressed
	/// redisplays the previous panel, and onBackPressed then lowers it by one.
	/// </summary>
	static private int windowNum = 2;
	static private int themeSelected = 1;
	static private int gameSelected = 1;


	// Update is called once per frame
	void Update () {
		countedTime = countedTime + Time.deltaTime;
		animateClouds();

		if (Input.GetKeyDown(KeyCode.Escape)) {  
				onBackPressed ();
		}

	}

	public void Start(){
		gameScreen.sprite = KidsNotesGameScreen;
		// The Notes button sets are swapped in before onBackPressed runs, because its cases toggle
		// gameButtons and champButtons.
		gameButtons = gameButtonsNotes;
		champButtons = champButtonsNotes;

		// With the default windowNum of 2 this shows the main menu and leaves 1, so the next
		// Escape quits. After returning from ScoreGame, 6 reopens level selection and 5 reopens
		// the mode buttons.
		onBackPressed ();
	}
	

	public void OnPlay()
	{
		menuButtons.SetActive(false);
		menuBackground.SetActive (false);
		themeButtons.SetActive (true);
		themeBackground.SetActive (true);

		windowNum = 2;
	}

	public void OnThemeSelected(int selected){
		themeButtons.SetActive(false);
		gameButtons.SetActive (true);
		

		themeSelected = selected;
		PlayerPrefs.SetInt ("themeselected", themeSelected);
		PlayerPrefs.Save ();

		windowNum = 3;
	}
	public void OnChampionship()
	{
			
		champButtons.SetActive (true);
		gameButtons.SetActive (false);

		windowNum = 4;
	}


	public void OnGameModeSelect(int selected){
		// -1 comes from onBackPressed redisplaying this panel, so the saved mode and windowNum
		// stay unchanged.
		if (selected != -1) {
			gameSelected = selected;
			PlayerPrefs.SetInt ("gamemode", gameSelected);
			PlayerPrefs.Save ();

			windowNum = 5;
		}
		champButtons.SetActive (false);
		gameButtons.SetActive (false);
		themeBackground.SetActive(false);
		foreach(GameObject gO in themeBackgroundSprites){
			gO.SetActive(false);
		}
		foreach(GameObject gO in levelButtonsSprites){
			gO.SetActive(false);
		}
		

		// Freestyle skips level choice and loads the game at once, leaving windowNum at 5.
		if (gameSelected == Game.FREESTYLE_MODE_GAME) {
			OnSelectedLevel (-1);
		} else {
			levelButtons.SetActive (true);
			levelBackground.SetActive(true);
			// Theme numbers are 1-based: theme 1 uses index 0 of both sprite arrays.
			themeBackgroundSprites[themeSelected-1].SetActive(true);
			levelButtonsSprites[themeSelected-1].SetActive(true);
		}
	}


		

	public void OnSelectedLevel (int level)
	{	
		// -1 comes from freestyle, which keeps the saved level.
		if (level != -1) {
			levelSelected = level;	
			PlayerPrefs.SetInt ("level_selected", levelSelected);
			PlayerPrefs.Save ();
			
			windowNum = 6;
		}
		Application.LoadLevel ("ScoreGame");
	}

	private void onBackPressed(){
		switch (windowNum) {

		case 1:
			Application.Quit();
			break;
		case 2: //menu aplikace
			menuButtons.SetActive (true);
			menuBackground.SetActive (true);
			themeButtons.SetActive(false);
			themeBackground.SetActive (false);
			break;
		case 3: //game types + champ
			themeButtons.SetActive (true);
			gameButtons.SetActive (false);
			break;
		case 4: //champ types
			champButtons.SetActive (false);
			gameButtons.SetActive (true);
			break;
		case 5:
			// OnChampionship sets 4, which is reset to 5 so the decrement below leaves 4, and the
			// next Back returns to the game mode buttons.
			if (gameSelected == Game.CHAMPIONSHIP_MODE_EAR || gameSelected == Game.CHAMPIONSHIP_MODE_NOTE) {
				OnChampionship();
				windowNum=5;
			}
			else {
				gameButtons.SetActive (true);
				windowNum = 4;
			}

			levelButtons.SetActive(false);
			levelBackground.SetActive(false);
			themeBackground.SetActive (true);
			menuButtons.SetActive(false);
			menuBackground.SetActive (false);

			break;
		case 6: //level selection
			menuButtons.SetActive(false);
			menuBackground.SetActive (false);
			OnGameModeSelect(-1);
			break;
		}
		windowNum = windowNum - 1;


	}

	/// <summary>
	/// Moves the clouds along x by one unit per second of frame time, and wraps them to x -5 once
	/// they pass x 10.
	/// </summary>
	private void animateClouds(){
		clouds.transform.Translate (Time.deltaTime, 0, 0);
		if (clouds.transform.position.x > 10f) {
			clouds.transform.position = new Vector3(-5f,0.3f);
		}
	}
}
