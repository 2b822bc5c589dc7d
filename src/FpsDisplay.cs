/*
 * Counts rendered frames and writes the total to a UI Text each time a second has passed, and
 * turns itself off at start when showFps is not set.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsDisplay : MonoBehaviour
{
    public GameObject ui;
    int fps;   
    float deltaTime;
    void Start()
    {      
        if(!DataBase.dataBaseScript.showFps)
        {
            gameObject.SetActive(false);
        }
    }
    void Update()
    {
        deltaTime += Time.deltaTime;
        fps++;
        if(deltaTime>=1)
        {        
            deltaTime = 0;
            ui.GetComponent<Text>().text = fps.ToString();
            fps = 0;
        }      
    }
}
