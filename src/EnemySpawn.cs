/*
 * Every ten seconds this takes a zombie from the ObjectPool at /ObjectPool/ZombieNew and places it
 * on a random object tagged EnemySpawn.
 */
using UnityEngine;

public class EnemySpawn : MonoBehaviour
{

    GameObject[] enemySpawn;
    GameObject poolObject;
    int rand = 0;

    void Start()
    {
        enemySpawn = GameObject.FindGameObjectsWithTag("EnemySpawn");
        InvokeRepeating("Spawn", 0.001f, 10);
    }

    void Spawn()
    {
        // The integer Random.Range excludes its upper bound, so the index always falls within the
        // array.
        rand = Random.Range(0, enemySpawn.Length);
        poolObject = GameObject.Find("/ObjectPool/ZombieNew").GetComponent<ObjectPool>().GetObject();
        poolObject.SetActive(true);
        // The NavMeshAgent is turned off while the transform moves, then turned back on at the
        // spawn point.
        poolObject.GetComponent<EnemyState>().GetComponent<NavMeshAgent>().enabled = false;
        poolObject.GetComponent<EnemyState>().ReInvoke();
        poolObject.transform.position = enemySpawn[rand].transform.position;
        poolObject.GetComponent<EnemyState>().GetComponent<NavMeshAgent>().enabled = true;
    }

}
