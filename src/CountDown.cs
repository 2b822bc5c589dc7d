/*
 * Shows a match countdown as mm:ss, ticking once a second after Inital is called. Start sets the
 * length from the mutant level. Only the server lowers the shared static time and, at zero, sends
 * the end message once. A client only formats whatever time currently holds. Ticks do nothing once
 * GameEnd reports the game has ended.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountDown : MonoBehaviour {
	/// <summary>
	/// Static, so every instance shares it; each Start overwrites it.
	/// </summary>
	public static int time = 1200;  //倒數時間(seconds) 
	int min;
	int sec;
	Text timeUI;
	bool isServer;
	bool haveSendEndMsg;

	// Use this for initialization
	void Start () {
		timeUI = GameObject.Find("/Canvas/Clock/Text").GetComponent<Text>();
		if(DataBase.dataBaseScript.mutantLvlCurrent == 1){
			time = 3600;
		}else{
			time = 1200;
		}
	}

	public void Inital(bool isServerMes)
	{
		isServer = isServerMes;
		// Nothing ticks before this call; the first tick comes after 0.01 s.
		InvokeRepeating("Countdown", 0.01f, 1.0f);
	}

	void Countdown()
	{
		if (GameEnd.endScript.isEnded == true) {
			return;
		}

		if(time <= 0){
			// The repeating invoke keeps firing at zero, so haveSendEndMsg limits the RPC to one
			// send.
			if (isServer && !haveSendEndMsg) {
				NetworkPlayerCtrl.networkCtrl.RpcServerSendEndMsg(false);
				haveSendEndMsg = true;
			}
		} else if(isServer){
			// It decrements before formatting, so 1200 first shows 19:59.
			time --;
			min = time / 60;
			sec = time % 60;
			// Each part is padded to two digits, e.g. 65 s gives min 1 and sec 5, shown as
			// "01:05".
			if(sec < 10){
				if(min < 10){
					timeUI.text = "0" + min + ":0" + sec;
				}else{
					timeUI.text = "" + min + ":0" + sec;
				}
			}else{
				if(min < 10){
					timeUI.text = "0" + min + ":" + sec;
				}else{
					timeUI.text = "" + min + ":" + sec;
				}
			}
		}else{
			//Collect for client
			min = time / 60;
			sec = time % 60;
			if(sec < 10){
				if(min < 10){
					timeUI.text = "0" + min + ":0" + sec;
				}else{
					timeUI.text = "" + min + ":0" + sec;
				}
			}else{
				if(min < 10){
					timeUI.text = "0" + min + ":" + sec;
				}else{
					timeUI.text = "" + min + ":" + sec;
				}
			}
		}
	}
}
