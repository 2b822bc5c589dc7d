/*
 * Sets a gun's price label once in Start, sometimes with a random discount. If selling is on, a
 * coin flip decides whether to discount. A second roll from 0 to 19 then picks the percentage. The
 * discounted cost is truncated to a whole number and shown in green with the percent off.
 * Otherwise the unchanged cost is shown with a "C" suffix.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunInfo : MonoBehaviour {

	public float cost;
	public Text costUI;

	//Selling
	int sellRandom;
	/// <summary>
	/// Stays 1.00 when there is no discount, and it is only read on the discounted path.
	/// </summary>
	float sellPercent = 1.00f;

	// Use this for initialization
	void Start () {
		//Selling
		sellRandom = Random.Range(0,2);
		if (DataBase.dataBaseScript.selling == false) {
			// When selling is off, forcing 0 means every gun shows its normal price.
			sellRandom = 0;
		}
		if (sellRandom == 1) {
			// Each value from 0 to 19 has a 5% chance, so the group comments give shares among
			// discounted guns only. Since only half of the guns reach this roll, each share is
			// halved overall.
			sellRandom = Random.Range(0,20);
			switch(sellRandom){
				//15%
			case 0:
				sellPercent = 0.95f;
				// The cast truncates, e.g. 125 × 0.95 = 118.75 becomes 118.
				cost = (int)(cost * sellPercent);
				break;
			case 1:
				sellPercent = 0.95f;
				cost = (int)(cost * sellPercent);
				break;
			case 2:
				sellPercent = 0.95f;
				cost = (int)(cost * sellPercent);
				break;
				//15%
			case 3:
				sellPercent = 0.90f;
				cost = (int)(cost * sellPercent);
				break;
			case 4:
				sellPercent = 0.90f;
				cost = (int)(cost * sellPercent);
				break;
			case 5:
				sellPercent = 0.90f;
				cost = (int)(cost * sellPercent);
				break;
				//10%
			case 6:
				sellPercent = 0.85f;
				cost = (int)(cost * sellPercent);
				break;
			case 7:
				sellPercent = 0.85f;
				cost = (int)(cost * sellPercent);
				break;
				//10%
			case 8:
				sellPercent = 0.80f;
				cost = (int)(cost * sellPercent);
				break;
			case 9:
				sellPercent = 0.80f;
				cost = (int)(cost * sellPercent);
				break;
				//15%
			case 10:
				sellPercent = 0.75f;
				cost = (int)(cost * sellPercent);
				break;
			case 11:
				sellPercent = 0.75f;
				cost = (int)(cost * sellPercent);
				break;
			case 12:
				sellPercent = 0.75f;
				cost = (int)(cost * sellPercent);
				break;
				//10%
			case 13:
				sellPercent = 0.70f;
				cost = (int)(cost * sellPercent);
				break;
			case 14:
				sellPercent = 0.70f;
				cost = (int)(cost * sellPercent);
				break;
				//10%
			case 15:
				sellPercent = 0.65f;
				cost = (int)(cost * sellPercent);
				break;
			case 16:
				sellPercent = 0.65f;
				cost = (int)(cost * sellPercent);
				break;
				//5%
			case 17:
				sellPercent = 0.60f;
				cost = (int)(cost * sellPercent);
				break;
				//5%
			case 18:
				sellPercent = 0.55f;
				cost = (int)(cost * sellPercent);
				break;
				//5%
			case 19:
				// This is the largest cut: it halves the price, e.g. 125 becomes 62.
				sellPercent = 0.50f;
				cost = (int)(cost * sellPercent);
				break;
			}
			// The rounding absorbs float error in 1 - sellPercent, so 0.95 shows "118C" followed
			// by "(-5%)" on a new line.
			costUI.text = cost.ToString() + "C\n(-"+Mathf.Round((1.00f - sellPercent) * 100f)+"%)";
			costUI.color = Color.green;
		} else {
			//Normal
			costUI.text = cost.ToString() + "C";
		}
	}
}
