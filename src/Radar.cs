/*
 * Draws the minimap. Each base gets a pooled marker that is moved every second to show the base's
 * direction and distance from the camera, and is coloured by the base's camp. Units get pooled
 * markers through AddRadarUnit. DataBase.Soldier chooses between the soldier radar, which turns
 * with the camera, and the commander radar, which has its own scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class Radar : MonoBehaviour
{
	public static Radar radarScript;

	public Transform radar_Soldier;
	public Transform radar_Commander;
	public Transform cameraTrans;
	public ObjectPool radarObjectPool;
	public GameObject[] baseObj;
	Vector3[] basePos;
	BaseCheck[] baseCheck;
	Transform[] radarBaseTrans;
	string[] baseCamp;
	Vector3 radarBaseDir;

	// Use this for initialization
	void Start ()
	{

		// Static access for callers of AddRadarUnit; the most recently started Radar replaces any
		// earlier one.
		radarScript = this;

		basePos = new Vector3[baseObj.Length];
		baseCheck = new BaseCheck[baseObj.Length];
		radarBaseTrans = new Transform[baseObj.Length];
		baseCamp = new string[baseObj.Length];

		for(int i=0;i<baseObj.Length;i++){
			basePos[i] = baseObj[i].transform.position;
			baseCheck[i] = baseObj[i].GetComponent<BaseCheck>();

			// Base markers come from a pool found by scene path, while unit markers use
			// radarObjectPool.
			GameObject tempBase = GameObject.Find ("/ObjectPool/RadarBase").GetComponent<ObjectPool> ().GetObject ();
            tempBase.SetActive(true);
			Transform tempT = tempBase.transform;
			radarBaseTrans[i] = tempT;
			if(DataBase.Soldier){
				tempT.SetParent(radar_Soldier);
				tempT.localPosition = Vector3.zero;
			}else{
				tempT.SetParent(radar_Commander);
				tempT.localPosition = Vector3.zero;
			}

			// Starting at Neutral makes the first sync recolour any base whose camp is something
			// else.
			baseCamp[i] = "Neutral";
		}

		InvokeRepeating("RadarBaseSync",0.5f,1f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		RadarDirection ();
	}

	public void AddRadarUnit (GameObject obj,bool isHuman)
	{
		GameObject radar = radarObjectPool.GetObject ();
        radar.SetActive(true);
		radar.GetComponent<RadarUnit> ().Inital (obj,isHuman,cameraTrans);
		if(DataBase.Soldier){
			radar.transform.SetParent(radar_Soldier);
			radar.transform.localPosition = new Vector3(0f,0f,0f);
		}else{
			radar.transform.SetParent(radar_Commander);
			radar.transform.localPosition = new Vector3(0f,0f,0f);
		}
		if(isHuman){
			radar.GetComponent<Image>().color = Color.white;
			radar.GetComponent<Image>().enabled = false;
		}else{
			radar.GetComponent<Image>().color = Color.red;
			radar.GetComponent<Image>().enabled = false;
		}
	}

	void RadarDirection ()
	{
		if(DataBase.Soldier){
			// Turns the soldier radar by the camera's yaw; the commander radar is never rotated
			// here.
			radar_Soldier.eulerAngles = new Vector3(0f,0f,cameraTrans.rotation.eulerAngles.y);
		}
	}

	void RadarBaseSync ()
	{
		for(int i=0;i<baseObj.Length;i++){
			radarBaseDir = new Vector3(basePos[i].x,0,basePos[i].z) - new Vector3(cameraTrans.position.x,0,cameraTrans.position.z);
			// The distance is truncated to whole world units.
			int distance = (int)Vector3.Distance(new Vector3(basePos[i].x,0,basePos[i].z),new Vector3(cameraTrans.position.x,0,cameraTrans.position.z));

			radarBaseDir.Normalize();
			if(DataBase.Soldier){
				// Soldier scale: 100 world units map to a radius of 45, and farther bases are
				// pinned to the rim. Example: a base 50 units away sits 22.5 from the centre along
				// its direction.
				if(distance<100){
					Vector3 temp = radarBaseDir*45*distance/100;
					radarBaseTrans[i].localPosition = new Vector2(temp.x,temp.z);
				}else{
					Vector3 temp = radarBaseDir*45;
					radarBaseTrans[i].localPosition = new Vector2(temp.x,temp.z);
				}
			}else{
				// Commander scale: 150 world units map to a radius of 90.
				if(distance<150){
					Vector3 temp = radarBaseDir*90*distance/150;
					radarBaseTrans[i].localPosition = new Vector2(temp.x,temp.z);
				}else{
					Vector3 temp = radarBaseDir*90;
					radarBaseTrans[i].localPosition = new Vector2(temp.x,temp.z);
				}
			}

			// The colour changes only when the camp differs from the last recorded one: red for
			// Zombie, white for anything else.
			if(baseCheck[i].camp != baseCamp[i]){
				baseCamp[i] = baseCheck[i].camp;
				if(baseCheck[i].camp == "Zombie"){
					radarBaseTrans[i].gameObject.GetComponent<Image>().color = Color.red;
				}else{
					radarBaseTrans[i].gameObject.GetComponent<Image>().color = Color.white;
				}
			}
		}
	}
}
