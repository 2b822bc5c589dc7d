/*
 * Loads the saved player name, falling back to No Name, and shows it as the input field's
 * placeholder; NameInput stores any non-empty text the player enters.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class NameSave : MonoBehaviour
{
	public DataBase dataBase;

	// Use this for initialization
	void Start ()
	{
		dataBase.Load();
		
		if(DataBase.playerName==string.Empty){
			DataBase.playerName = "No Name";
		}

		transform.FindChild("Placeholder").GetComponent<Text>().text = DataBase.playerName;
	}
	
	public void NameInput ()
	{
		// Empty input keeps the previous name, but Save runs either way.
		if(transform.FindChild("Text").GetComponent<Text>().text != string.Empty){
			DataBase.playerName = transform.FindChild("Text").GetComponent<Text>().text;
		}

		dataBase.Save();
	}
}
