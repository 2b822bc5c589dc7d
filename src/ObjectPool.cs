/*
 * Reuses instances of poolObject. Awake creates amount inactive copies. GetObject returns the
 * first inactive one; if there is none, it instantiates a new one when willGrow is set, or with
 * forceUpdate deactivates and returns the first active one. Otherwise it returns null, so callers
 * must check.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
	public GameObject poolObject;
	public int amount = 5;
	public bool willGrow = true;
	public bool forceUpdate;
	
	public List<GameObject> pool;
	
	void Awake()
	{
		pool = new List<GameObject> ();
		//对象数量
		for (int i = 0; i < amount; i++) 
		{
			//创建实例
			GameObject obj = Instantiate(poolObject);
			//关闭实例对象
			obj.SetActive(false);
			//将实例添加到池中
			pool.Add(obj);
		}
	}
	
	//获取对象池中对象
	public GameObject GetObject()
	{
		//如果对象为非激活状态返回当前对象
		for (int i = 0; i < pool.Count; i++) 
		{
			if (pool[i].activeSelf == false)
			{
				return pool[i];
			}
		}
		//如果对象不够增加动态数量
		if (willGrow == true) 
		{
			//创建实例
			GameObject obj = Instantiate(poolObject);
			//将实例添加到池中
			pool.Add(obj);
			//返回创建的实例
			return obj;
		}
		else if (forceUpdate == true)
		{
			// Taking back an active object ends its current use, so its OnDisable runs before the
			// caller reuses it.
			for(int i = 0;i < pool.Count;i++)
			{
				if(pool[i].activeInHierarchy == true)
				{
					pool[i].SetActive(false);
					return pool[i];
				}
			}
		}
		//否则返回空
		return null;
	}
}
