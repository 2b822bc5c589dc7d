/*
 * Plays a random footstep clip each time the object has moved more than 2.5 units from where the
 * last step played; it disables itself at Start when the DataBase sound setting is off.
 */
using UnityEngine;

public class PlayerWalkSound : MonoBehaviour
{
    public AudioClip[] audioClip;

    Transform selfTrans;
    AudioSource audioSource;

    Vector3 lastPos;

    int randomClip;

    // Use this for initialization
    void Start()
    {
        if (DataBase.dataBaseScript.sound == false)
        {
            this.enabled = false;
        }

        selfTrans = transform;
        audioSource = GetComponent<AudioSource>();
        lastPos = selfTrans.position;
    }

    // Update is called once per frame
    void Update()
    {
        // The distance is measured in 3D, so vertical movement also counts toward the next step.
        if (Vector3.Distance(selfTrans.position, lastPos) > 2.5f)
        {
            randomClip = Random.Range(0, audioClip.Length);
            audioSource.clip = audioClip[randomClip];
            audioSource.Play();

            lastPos = selfTrans.position;
        }
    }
}
