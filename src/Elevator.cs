/*
 * Raises elevatorObj by heigh units. The first collider of any kind to enter the trigger starts a
 * five-second delay. After that delay, Update lerps the platform from its start position to the
 * target at speed units per second and stops at the top. Players and AI that enter before the
 * platform moves are flagged with roof and start their roof check.
 */
using UnityEngine;
using System.Collections;

public class Elevator : MonoBehaviour
{

    public GameObject elevatorObj;
    public float heigh = 10;
    public float speed = 1;
    bool hasStarted;
    bool running;
    bool hasIEnumerator;
    float startTime;
    float upLength;
    float distCovered;
    float fracUp;
    Transform elevatorTrans;
    Vector3 elevatorPos;
    Vector3 targetPos;

    void Start()
    {
        elevatorTrans = elevatorObj.transform;
        elevatorPos = elevatorTrans.position;
        // The target is fixed at Start, directly above the starting position.
        targetPos = new Vector3(elevatorPos.x, elevatorPos.y + heigh, elevatorPos.z);
    }

    void Update()
    {
        if(running)
        {
            // For example, with heigh 10 and speed 1, upLength is 10 and fracUp reaches 1 after 10
            // s. Lerp clamps, so the last frame does not overshoot the target.
            distCovered = (Time.time - startTime) * speed;
            fracUp = distCovered / upLength;
            elevatorTrans.position = Vector3.Lerp(elevatorPos, targetPos, fracUp);
            if(fracUp >= 1)
            {
                running = false;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Once the delay has ended, entries are ignored, so units that board later are not
        // flagged.
        if(!hasStarted)
        {
            // This flag stops further entries during the delay from starting extra coroutines.
            if(!hasIEnumerator)
            {
                StartCoroutine(StartDelay());
                hasIEnumerator = true;
            }
            if (other.gameObject.CompareTag("Player") || other.gameObject.CompareTag("AI"))
            {
                other.gameObject.GetComponent<PlayerState>().roof = true;
                other.gameObject.GetComponent<PlayerState>().StartRoofCheck();
            }
        }
    }

    IEnumerator StartDelay()
    {
        yield return new WaitForSeconds(5);
        hasStarted = true;
        startTime = Time.time;
        upLength = Vector3.Distance(elevatorPos, targetPos);
        running = true;
    }
}
