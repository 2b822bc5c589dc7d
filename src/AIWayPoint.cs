/*
 * Collects every object tagged AIWayPoint in Awake, so squads can pick random patrol targets from
 * wayPointTrans.
 */
using UnityEngine;

public class AIWayPoint : MonoBehaviour {

	public Transform[] wayPointTrans;

	GameObject[] aiWayPointObj;

	void Awake()
	{
		aiWayPointObj = GameObject.FindGameObjectsWithTag("AIWayPoint");

		wayPointTrans = new Transform[aiWayPointObj.Length];

		for (int i = 0; i < aiWayPointObj.Length; i ++) 
		{
			wayPointTrans[i] = aiWayPointObj[i].transform;
		}
	}
}
