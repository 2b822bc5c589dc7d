/*
 * Passes head hits to the EnemyState on the linked enemy object with triple damage, e.g. 30
 * becomes 90.
 */
using UnityEngine;

public class HeadCollider : MonoBehaviour
{
	//敌人根组件对象层
	public GameObject enemy; 
	
	public void Damage(Vector3 position, float knockBack, float lagTime, float damage)
	{
		//调用敌人根组件中ZbUnderAttack函数，对敌人伤害3倍
		enemy.GetComponent<EnemyState> ().ZbUnderAttack (position, knockBack, lagTime, damage * 3.0f);
	}
}
