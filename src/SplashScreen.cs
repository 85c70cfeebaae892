/*
 * Shows a logo at 1280x720 fullscreen, fades it out, then loads the Menu scene.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour 
{
	public SpriteRenderer logo;
	private readonly float SPLASH_DISPLAY_LENGTH = 1.5f;
	void Awake(){
		Screen.SetResolution (1280,720,true);
	}
	// Use this for initialization
	void Start () 
	{
		Invoke( "LoadMenu", SPLASH_DISPLAY_LENGTH);
		// Alpha drops by 0.02 every 0.02 s starting at 0.5 s, about 1.0 in total by the 1.5 s menu
		// load.
		InvokeRepeating("FadeOut", 0.5f, 0.02f);
	}
	
	void FadeOut()
	{
		logo.color = new Color(255, 255, 255, logo.color.a - 0.02f);
	}
	void LoadMenu() 
	{
		Application.LoadLevel("Menu");
	}
}
