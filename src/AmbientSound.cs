/*
 * Plays this object's AudioSource one second after start if the shared sound setting is on. It
 * then checks that setting every second and starts or stops playback whenever the setting has
 * changed.
 */
using UnityEngine;
using System.Collections;

public class AmbientSound : MonoBehaviour
{

    AudioSource audioSource;
    bool isPlaying = true;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        StartCoroutine(PlayDelay());
        InvokeRepeating("SoundEnableCheck", 1, 1);
    }

    IEnumerator PlayDelay()
    {
        yield return new WaitForSeconds(1);
        if (DataBase.dataBaseScript.sound) audioSource.Play();
    }

    void SoundEnableCheck()
    {
        if(DataBase.dataBaseScript.sound != isPlaying)
        {
            if (DataBase.dataBaseScript.sound) audioSource.Play();
            else audioSource.Stop();
            isPlaying = DataBase.dataBaseScript.sound;
        }
    }

}
