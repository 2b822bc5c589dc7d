/*
 * Switches the main menu between its panels: opening one panel closes all the others, and the
 * button that opened it stays highlighted. Each panel method closes its own panel if it is open,
 * greying the pressed button and clearing lastButton. Otherwise it opens the panel, turns the
 * pressed button white and greys the previously highlighted one. StartMenu uses the startMenu flag
 * to pick between two start panels. On Android the back key shows an exit panel, and clicks play a
 * sound when the stored sound setting allows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {
	
	public GameObject startMenu1;
	public GameObject startMenu2;
	public GameObject military;
	public GameObject store;
	public GameObject settings;
	public GameObject help;
	public GameObject exit;

	/// <summary>
	/// Chooses which start panel StartMenu opens: false gives startMenu1, true gives startMenu2.
	/// </summary>
	public bool startMenu = false;

	/// <summary>
	/// Button currently shown white, kept so that the next opened panel can grey it; set to null
	/// when a panel is closed by its own button.
	/// </summary>
	GameObject lastButton;

	AudioSource audioSource;

	void Start ()
	{
		// ClickSound plays this AudioSource, so the object needs one.
		audioSource = GetComponent<AudioSource>();
	}

	public void StartMenu (GameObject button){
		// startMenu1 is checked before the flag, so an open startMenu1 is closed here even when
		// startMenu is true.
		if(startMenu1.activeInHierarchy){
			// Grey (0.5) marks a button whose panel is closed; white marks the one whose panel is
			// open.
			button.GetComponent<Image>().color = new Color (0.5f,0.5f,0.5f,1.0f);
			lastButton = null;
			startMenu1.SetActive(false);
		}else if(!startMenu){
			button.GetComponent<Image>().color = new Color (1.0f,1.0f,1.0f,1.0f);
			if(lastButton){
				lastButton.GetComponent<Image>().color = new Color (0.5f,0.5f,0.5f,1.0f);
			}
			lastButton = button;
			startMenu1.SetActive(true);
			startMenu2.SetActive(false);
			military.SetActive(false);
			store.SetActive(false);
			settings.SetActive(false);
			help.SetActive(false);
		}else{
			if(startMenu2.activeInHierarchy){
				button.GetComponent<Image>().color = new Color (0.5f,0.5f,0.5f,1.0f);
				lastButton = null;
				startMenu2.SetActive(false);
			}else{
				button.GetComponent<Image>().color = new Color (1.0f,1.0f,1.0f,1.0f);
				if(lastButton){
					lastButton.GetComponent<Image>().color = new Color (0.5f,0.5f,0.5f,1.0f);
				}
				lastButton = button;
				startMenu1.SetActive(false);
				startMenu2.SetActive(true);
				military.SetActive(false);
				store.SetActive(false);
				settings.SetActive(false);
				help.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Military, Store, Settings and Help repeat StartMenu's toggle, each for its own panel.
	/// </summary>
	public void Military (GameObject button){
		if(military.activeInHierarchy){
			button.GetComponent<Image>().color = new Color (0.5f,0.5f,0.5f,1.0f);
			lastButton = null;
			military.SetActive(false);
		}else{
			button.GetComponent<Image>().color = new Color (1.0f,1.0f,1.0f,1.0f);
			if(lastButton){
				lastButton.GetComponent<Image>().color = new Color (0.5f,0.5f,0.5f,1.0f);
			}
			lastButton = button;
			startMenu1.SetActive(false);
			startMenu2.SetActive(false);
			military.SetActive(true);
			store.SetActive(false);
			settings.SetActive(false);
			help.SetActive(false);
		}
	}
	

	public void Store (GameObject button){
		if(store.activeInHierarchy){
			button.GetComponent<Image>().color = new Color (0.5f,0.5f,0.5f,1.0f);
			lastButton = null;
			store.SetActive(false);
		}else{
			button.GetComponent<Image>().color = new Color (1.0f,1.0f,1.0f,1.0f);
			if(lastButton){
				lastButton.GetComponent<Image>().color = new Color (0.5f,0.5f,0.5f,1.0f);
			}
			lastButton = button;
			startMenu1.SetActive(false);
			startMenu2.SetActive(false);
			military.SetActive(false);
			store.SetActive(true);
			settings.SetActive(false);
			help.SetActive(false);
		}
	}
	
	public void Settings (GameObject button){
		if(settings.activeInHierarchy){
			button.GetComponent<Image>().color = new Color (0.5f,0.5f,0.5f,1.0f);
			lastButton = null;
			settings.SetActive(false);
		}else{
			button.GetComponent<Image>().color = new Color (1.0f,1.0f,1.0f,1.0f);
			if(lastButton){
				lastButton.GetComponent<Image>().color = new Color (0.5f,0.5f,0.5f,1.0f);
			}
			lastButton = button;
			startMenu1.SetActive(false);
			startMenu2.SetActive(false);
			military.SetActive(false);
			store.SetActive(false);
			settings.SetActive(true);
			help.SetActive(false);
		}
	}

	public void Help (GameObject button){
		if(help.activeInHierarchy){
			button.GetComponent<Image>().color = new Color (0.5f,0.5f,0.5f,1.0f);
			lastButton = null;
			help.SetActive(false);
		}else{
			button.GetComponent<Image>().color = new Color (1.0f,1.0f,1.0f,1.0f);
			if(lastButton){
				lastButton.GetComponent<Image>().color = new Color (0.5f,0.5f,0.5f,1.0f);
			}
			lastButton = button;
			startMenu1.SetActive(false);
			startMenu2.SetActive(false);
			military.SetActive(false);
			store.SetActive(false);
			settings.SetActive(false);
			help.SetActive(true);
		}
	}
	
	/// <summary>
	/// Hides the exit panel that Update shows on the Android back key.
	/// </summary>
	public void ExitBack (){
		exit.SetActive(false);
	}

	public void Exit () {
		Application.Quit();
	}

	void Update ()
	{
		// On Android the back key arrives as KeyCode.Escape; this only shows the exit panel, and
		// quitting happens only through Exit.
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown (KeyCode.Escape)) {
			exit.SetActive(true);
		}
	}

	public void ClickSound ()
	{
		// Plays only when the shared DataBase sound setting is on.
		if(DataBase.dataBaseScript.sound){
			audioSource.Play();
		}
	}
}
