/*
 * Slowing zone: from 0.1 s after Start and every 0.5 s after that, each collider within radius 5
 * in layer mask 256 gets PlayerState.SpeedDown. The server destroys the zone across the network
 * after 10 s.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

public class MucusSpeedDown : NetworkBehaviour
{
	private Transform selfTrans;
	private Collider[] unit;
	
	void Start()
	{
		if(isServer)
		{
			StartCoroutine ("DestoryObj");
		}
		
		selfTrans = transform;
		
		InvokeRepeating("SpeedDown", 0.1f, 0.5f);
		
		selfTrans.eulerAngles = new Vector3(90, 0, 0);
	}
	
	private void SpeedDown()
	{
		//使用球形区域检测器,以自身为中心检测半径为5的球形区域内的玩家
		unit = Physics.OverlapSphere(selfTrans.position, 5f, 256);
		for(int i = 0;i < unit.Length;i++)
		{
			// Every collider found here needs a PlayerState, because its SpeedDown is called
			// directly.
			unit[i].GetComponent<PlayerState>().SpeedDown();
		}
	}
	
	IEnumerator DestoryObj()
	{
		yield return new WaitForSeconds(10.0f); 
		
		NetworkServer.Destroy (this.gameObject);
	}
}
