/*
 * Singleton radio voice. Report plays clip 0 and Move plays a random clip from index 1 up; both
 * share a 2-second cooldown, and requests during it are dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RadioSound : MonoBehaviour
{
    public static RadioSound radioSound;

    public AudioClip[] radio;       //0:报告队长；    1,2,3,4:准备进攻，会出现不同的内容

    AudioSource audioSource;

    bool radioCD = false;

    // Use this for initialization
    void Start()
    {
        radioSound = this;
        audioSource = GetComponent<AudioSource>();
    }

    public void Report()
    {
        if (radio.Length > 0 && radioCD == false)
        {
            audioSource.clip = radio[0];
            audioSource.Play();
            radioCD = true;
            StartCoroutine("RadioOn");
        }
    }

    public void Move()
    {
        if (radio.Length > 1 && radioCD == false)
        {
            int randomClip;
            // Integer Random.Range excludes the upper bound, so with 5 clips Move picks an index
            // from 1 to 4.
            randomClip = Random.Range(1, radio.Length);
            audioSource.clip = radio[randomClip];
            audioSource.Play();
            radioCD = true;
            StartCoroutine("RadioOn");
        }
    }

    IEnumerator RadioOn()
    {
        yield return new WaitForSeconds(2f);
        radioCD = false;
    }
}
