/*
 * Static hub giving AI code access to AIMain and AIWayPoint.
 */
using UnityEngine;

public class AISystem : MonoBehaviour {

	public static AISystem aiSystemSript;

	public AIMain aiMain;
	public AIWayPoint aiWayPoint;

	void Awake ()
	{
		aiSystemSript = this;
	}
		
	void Start () 
	{

	}
}
