/*
 * Switches a help screen between four panels, treating its buttons as a tab strip. Each click
 * handler runs the same steps: darken the clicked button, show the panel whose name matches the
 * button's GameObject name, then restore the previously selected button's light colour and hide
 * its panel. The lastButton field is the one piece of state carried between clicks, and it holds
 * whichever tab is currently selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpMenu : MonoBehaviour
{
	/// <summary>
	/// lastButton is public, so it can be preset in the Inspector to the tab shown at start; if it
	/// is left unset, the first click hides nothing.
	/// </summary>
	public GameObject about, mainMenu, commander, mercenary, lastButton;
	/// <summary>
	/// Scratch copy reused by every handler; it carries nothing from one click to the next.
	/// </summary>
	private ColorBlock colorBlock;
	
	/// <summary>
	/// Clicking the tab that is already selected does nothing, so its panel stays visible rather
	/// than toggling off.
	/// </summary>
	public void AboutButton (GameObject button) {
		if (button != lastButton) {
			// ColorBlock is a struct, so the edited copy has to be written back to colors before
			// the change appears.
			colorBlock = button.GetComponent<Button>().colors;
			// Normal and highlighted colours are both set so that the selected tab stays dark even
			// while the pointer hovers over it.
			colorBlock.normalColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
			colorBlock.highlightedColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
			button.GetComponent<Button>().colors = colorBlock;

			// The match is on the GameObject's name, not on which handler fired; a button with any
			// other name still changes colour but shows no panel.
			switch (button.name) {
				case "About": about.SetActive(true); break; 
				case "MainMenu": mainMenu.SetActive(true); break;
				case "Commander": commander.SetActive(true); break;
				case "Mercenary": mercenary.SetActive(true); break;
			}

			// Unity's object check is false when nothing has been selected yet, so the first click
			// only shows a panel.
			if (lastButton) {
				colorBlock = lastButton.GetComponent<Button>().colors;
				// 0.8 grey is the unselected look, against 0.3 for the selected tab.
				colorBlock.normalColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
				colorBlock.highlightedColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
				lastButton.GetComponent<Button>().colors = colorBlock;

				switch (lastButton.name) {
				case "About": about.SetActive(false); break; 
				case "MainMenu": mainMenu.SetActive(false); break;
				case "Commander": commander.SetActive(false); break;
				case "Mercenary": mercenary.SetActive(false); break;
				}
			}

			// The new selection is recorded last, so the next click restores this button.
			lastButton = button;
		}
	}
	
	/// <summary>
	/// Same steps as AboutButton; the panel shown depends only on button.name, so any of these
	/// handlers can serve any tab.
	/// </summary>
	public void MainMenuButton (GameObject button) {
		if (button != lastButton) {
			colorBlock = button.GetComponent<Button>().colors;
			colorBlock.normalColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
			colorBlock.highlightedColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
			button.GetComponent<Button>().colors = colorBlock;

			switch (button.name) {
				case "About": about.SetActive(true); break; 
				case "MainMenu": mainMenu.SetActive(true); break;
				case "Commander": commander.SetActive(true); break;
				case "Mercenary": mercenary.SetActive(true); break;
			}

			if (lastButton) {
				colorBlock = lastButton.GetComponent<Button>().colors;
				colorBlock.normalColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
				colorBlock.highlightedColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
				lastButton.GetComponent<Button>().colors = colorBlock;

				switch (lastButton.name) {
				case "About": about.SetActive(false); break; 
				case "MainMenu": mainMenu.SetActive(false); break;
				case "Commander": commander.SetActive(false); break;
				case "Mercenary": mercenary.SetActive(false); break;
				}
			}

			lastButton = button;
		}
	}

	/// <summary>
	/// Same steps again; wiring a button named "About" here would still open the about panel.
	/// </summary>
	public void CommanderButton (GameObject button) {
		if (button != lastButton) {
			colorBlock = button.GetComponent<Button>().colors;
			colorBlock.normalColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
			colorBlock.highlightedColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
			button.GetComponent<Button>().colors = colorBlock;

			switch (button.name) {
				case "About": about.SetActive(true); break; 
				case "MainMenu": mainMenu.SetActive(true); break;
				case "Commander": commander.SetActive(true); break;
				case "Mercenary": mercenary.SetActive(true); break;
			}

			if (lastButton) {
				colorBlock = lastButton.GetComponent<Button>().colors;
				colorBlock.normalColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
				colorBlock.highlightedColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
				lastButton.GetComponent<Button>().colors = colorBlock;

				switch (lastButton.name) {
				case "About": about.SetActive(false); break; 
				case "MainMenu": mainMenu.SetActive(false); break;
				case "Commander": commander.SetActive(false); break;
				case "Mercenary": mercenary.SetActive(false); break;
				}
			}

			lastButton = button;
		}
	}

	/// <summary>
	/// Same steps as the other handlers.
	/// </summary>
	public void MercenaryButton (GameObject button) {
		if (button != lastButton) {
			colorBlock = button.GetComponent<Button>().colors;
			colorBlock.normalColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
			colorBlock.highlightedColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
			button.GetComponent<Button>().colors = colorBlock;

			switch (button.name) {
				case "About": about.SetActive(true); break; 
				case "MainMenu": mainMenu.SetActive(true); break;
				case "Commander": commander.SetActive(true); break;
				case "Mercenary": mercenary.SetActive(true); break;
			}

			if (lastButton) {
				colorBlock = lastButton.GetComponent<Button>().colors;
				colorBlock.normalColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
				colorBlock.highlightedColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
				lastButton.GetComponent<Button>().colors = colorBlock;

				switch (lastButton.name) {
				case "About": about.SetActive(false); break; 
				case "MainMenu": mainMenu.SetActive(false); break;
				case "Commander": commander.SetActive(false); break;
				case "Mercenary": mercenary.SetActive(false); break;
				}
			}

			lastButton = button;
		}
	}
}
