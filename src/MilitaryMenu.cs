/*
 * Runs the recruitment and armoury screen: it loads money, the mercenary count and per-weapon
 * amounts from the shared DataBase, shows them, and writes them back. Each weapon is matched to
 * its stored count by the name of its weaponStored object, and weaponAmount holds the count at the
 * same index. Recruiting shows a confirmation panel, and sureYes then spends slider.value times
 * mercenaryCost and saves. A finished rewarded ad adds 30000 to money and saves. Shortly after
 * Start, RefreshAndSave hides weapons that have no stock and saves the loaded values back.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class MilitaryMenu : MonoBehaviour
{
	public float money;
	public int mercenaries = 15;
	public float mercenaryCost = 1500f;
	public Text amountV;
	public Text totalV;
	public Text moneyV;
	public Text mercenariesV;
	public Text sureM;
	public Text sureT;
	public Slider slider;
	public GameObject sure;
	public GameObject enough;
	public GameObject notEnough;
	public GameObject adsRemind;
	public GameObject adsSuccess;
	public GameObject adsFailed;
	public GameObject[] weaponStored;
	/// <summary>
	/// Parallel to weaponStored: entry i is the count for weaponStored[i]. Both arrays need the
	/// same length, because RefreshAndSave walks one and indexes the other.
	/// </summary>
	public int[] weaponAmount;

	DataBase gameData;

	// Use this for initialization
	void Start ()
	{
		gameData = DataBase.dataBaseScript;
		gameData.Inital();
		gameData.Load();

		money = gameData.money;
		mercenaries = gameData.mercenaries;

		for(int i=0;i<weaponStored.Length;i++){
			// An object whose name matches no case keeps the weaponAmount entry set in the
			// Inspector, and it is not written back either.
			switch (weaponStored[i].name){
			case "UMP45":
				weaponAmount[i] = gameData.ump45;
				break;
			case "Scar":
				weaponAmount[i] = gameData.scar;
				break;
			case "AWM":
				weaponAmount[i] = gameData.awm;
				break;
			case "M870":
				weaponAmount[i] = gameData.m870;
				break;
			case "AK12":
				weaponAmount[i] = gameData.ak12;
				break;
			case "SPAS12":
				weaponAmount[i] = gameData.spas12;
				break;
			case "M249":
				weaponAmount[i] = gameData.m249;
				break;
			case "M82A1":
				weaponAmount[i] = gameData.m82a1;
				break;
			case "RailGunAssault":
				weaponAmount[i] = gameData.railGun1;
				break;
			case "RailGunSniper":
				weaponAmount[i] = gameData.railGun2;
				break;
			case "Grenade":
				weaponAmount[i] = gameData.grenade;
				break;
			case "InGrenade":
				weaponAmount[i] = gameData.inGrenade;
				break;
			}
		}
		
		moneyV.text = money.ToString() + "C";
		mercenariesV.text = "X" + mercenaries.ToString();
		// Example: with the slider at 3 and the default cost of 1500, the label shows 4500C.
		totalV.text = (slider.value*mercenaryCost).ToString() + "C";

		StartCoroutine(StartRefreshDelay());
	}

	public void AmountVC ()
	{
		amountV.text = slider.value.ToString();
		totalV.text = (slider.value*mercenaryCost).ToString() + "C";
	}

	public void Recruit ()
	{
		// sureYes does not repeat this check; it deducts whatever the slider holds when it is
		// pressed.
		if(money >= slider.value * mercenaryCost){
			sure.SetActive(true);
			enough.SetActive(true);
			sureM.text = slider.value.ToString();
			sureT.text = (slider.value*mercenaryCost).ToString() + "C";
		}else{
			sure.SetActive(true);
			notEnough.SetActive(true);
		}
	}
	
	public void sureYes ()
	{
		sure.SetActive(false);
		enough.SetActive(false);
		notEnough.SetActive(false);

		money = money - slider.value * mercenaryCost;
		moneyV.text = money.ToString() + "C";
		mercenaries = mercenaries + (int)slider.value;
		mercenariesV.text = "X" + mercenaries.ToString();

		// Resets the amount to 1 for the next purchase.
		slider.value = 1;

		gameData.money = money;
		gameData.mercenaries = mercenaries;
		gameData.Save();
	}

	public void sureNo ()
	{
		sure.SetActive(false);
		enough.SetActive(false);
		notEnough.SetActive(false);
	}

	IEnumerator StartRefreshDelay()
	{
		// RefreshAndSave runs once, 0.01 s after Start has finished, not during it.
		yield return new WaitForSeconds(0.01f);
		RefreshAndSave();
	}

	public void RefreshAndSave ()
	{
		for(int i=0;i<weaponAmount.Length;i++){
			// A zero or negative count hides the weapon; otherwise its child named Amount shows,
			// for example, X3 for a count of 3.
			if(weaponAmount[i]<=0){
				weaponStored[i].SetActive(false);
			}else{
				weaponStored[i].SetActive(true);
				weaponStored[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + weaponAmount[i];
			}
		}

		gameData.money = money;
		gameData.mercenaries = mercenaries;

		// Mirrors the name mapping in Start, so each count goes back to the DataBase field it was
		// read from.
		for(int i=0;i<weaponStored.Length;i++){
			switch (weaponStored[i].name){
			case "UMP45":
				gameData.ump45 = weaponAmount[i];
				break;
			case "Scar":
				gameData.scar = weaponAmount[i];
				break;
			case "AWM":
				gameData.awm = weaponAmount[i];
				break;
			case "M870":
				gameData.m870 = weaponAmount[i];
				break;
			case "AK12":
				gameData.ak12 = weaponAmount[i];
				break;
			case "SPAS12":
				gameData.spas12 = weaponAmount[i];
				break;
			case "M249":
				gameData.m249 = weaponAmount[i];
				break;
			case "M82A1":
				gameData.m82a1 = weaponAmount[i];
				break;
			case "RailGunAssault":
				gameData.railGun1 = weaponAmount[i];
				break;
			case "RailGunSniper":
				gameData.railGun2 = weaponAmount[i];
				break;
			case "Grenade":
				gameData.grenade = weaponAmount[i];
				break;
			case "InGrenade":
				gameData.inGrenade = weaponAmount[i];
				break;
			}
		}
		gameData.Save();
	}

	public void ShowRewardedAd()
	{
		// Clears any ad panel left from an earlier attempt before a new result is shown.
		AdsUiDisable();
		if (Advertisement.IsReady("rewardedVideo"))
		{
			// HandleShowResult receives the outcome once the ad ends.
			var options = new ShowOptions { resultCallback = HandleShowResult  };
			Advertisement.Show("rewardedVideo", options);
		}else{
			sure.SetActive(true);
			adsFailed.SetActive(true);
		}
	}

	void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
		// Only a finished ad pays the 30000 reward and saves it; a skipped or failed ad just shows
		// the failed panel.
		case ShowResult.Finished:
			sure.SetActive(true);
			adsSuccess.SetActive(true);
			money = money + 30000;
			gameData.money = money;
			moneyV.text = gameData.money.ToString() + "C";
			gameData.Save();
			break;
		case ShowResult.Skipped:
			sure.SetActive(true);
			adsFailed.SetActive(true);
			break;
		case ShowResult.Failed:
			sure.SetActive(true);
			adsFailed.SetActive(true);
			break;
		}
	}

	public void ShowAdsRemind ()
	{
		sure.SetActive(true);
		adsRemind.SetActive(true);
	}

	public void AdsUiDisable ()
	{
		sure.SetActive(false);
		adsRemind.SetActive(false);
		adsSuccess.SetActive(false);
		adsFailed.SetActive(false);
	}
}
