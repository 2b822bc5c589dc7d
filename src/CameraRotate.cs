/*
 * Spins this object about its own up axis at one degree per second.
 */
using UnityEngine;

public class CameraRotate : MonoBehaviour
{

    Transform selfTrans;

    void Start()
    {
        selfTrans = transform;
    }

    void Update()
    {
        selfTrans.Rotate(Vector3.up * Time.deltaTime);
    }

}
