/*
 * Timed lifetime for pooled projectiles. Each enable schedules DestoryObject after lifeTime
 * seconds. A grenade or freezing grenade then plays its pooled burst and stops moving, and the
 * object deactivates, which returns it to its pool. Only when isServer is set does the burst also
 * hit colliders within radius 10 in layer mask 512.
 */
using UnityEngine;

public class ObjectDestory : MonoBehaviour
{
	public float lifeTime = 2.0f;
	public bool grenade = false;
	public bool inGrenade = false;
	
	[HideInInspector]
	public bool isServer = false;
	
	private GameObject obj;
	private Collider[] enemyGroup;

	void OnEnable()
	{
		// Because this runs on every enable, a reused pooled object gets a fresh countdown each
		// time.
		Invoke ("DestoryObject", lifeTime); 
	}
	
	//销毁弹药
	private void DestoryObject()
	{
		//服务器角色和客户端角色分开加载效果
		if(isServer == true)
		{
			// Server and client play the same bursts, but only the server applies damage or
			// freezing.
			if(grenade == true)
			{
				//外部爆炸效果
				obj = GameObject.Find("/ObjectPool/GrenadeBurst").GetComponent<ObjectPool> ().GetObject ();
				obj.SetActive(true);
				obj.transform.position = this.gameObject.transform.position;
				this.gameObject.GetComponent<Rigidbody>().isKinematic = true;
			
				//爆炸攻击范围
				enemyGroup = Physics.OverlapSphere(this.gameObject.transform.position, 10, 512);
				for(int i = 0;i < enemyGroup.Length;i++)
				{
					enemyGroup[i].GetComponent<EnemyState>().ZbUnderAttack(this.gameObject.transform.position, 1, 2, 3000);
				}
			}
			else if(inGrenade == true)
			{
				//外部爆炸效果
				obj = GameObject.Find("/ObjectPool/InBurst").GetComponent<ObjectPool> ().GetObject ();
				obj.SetActive(true);
				obj.transform.position = this.gameObject.transform.position;
				this.gameObject.GetComponent<Rigidbody>().isKinematic = true;
				
				//爆炸攻击范围
				enemyGroup = Physics.OverlapSphere(this.gameObject.transform.position, 10, 512);
				for(int i = 0;i < enemyGroup.Length;i++)
				{
					// The freezing burst deals no damage and no knockback but sets lag 10, calls
					// Ice, and stops the enemy's animator by setting its speed to 0.
					enemyGroup[i].GetComponent<EnemyState>().ZbUnderAttack(this.gameObject.transform.position, 0, 10, 0);
					enemyGroup[i].GetComponent<EnemyState>().Ice();
					enemyGroup[i].GetComponent<Animator>().speed = 0.0f;
				}
			}
		}
		else
		{
			if(grenade == true)
			{
				//外部爆炸效果
				obj = GameObject.Find("/ObjectPool/GrenadeBurst").GetComponent<ObjectPool> ().GetObject ();
				obj.SetActive(true);
				obj.transform.position = this.gameObject.transform.position;
				this.gameObject.GetComponent<Rigidbody>().isKinematic = true;
			}
			else if(inGrenade == true)
			{
				//外部爆炸效果
				obj = GameObject.Find("/ObjectPool/InBurst").GetComponent<ObjectPool> ().GetObject ();
				obj.SetActive(true);
				obj.transform.position = this.gameObject.transform.position;
				this.gameObject.GetComponent<Rigidbody>().isKinematic = true;
			}
		}
		
		//关闭弹药对象
		this.gameObject.SetActive(false);
	}
	
	//判断对象是否关闭
	void OnDisable()
	{
		// Cancels the pending timer, so an object deactivated early and enabled again has only the
		// new countdown.
		CancelInvoke();
	}
}
