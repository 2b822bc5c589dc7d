/*
 * Loads the scene named Lab as soon as this component starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class LoadLevel : MonoBehaviour
{
    private void Start () {
        SceneManager.LoadScene("Lab");
    }
}
