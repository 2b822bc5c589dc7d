/*
 * Shows a CanvasGroup at full opacity on each Run. After 3 seconds it lowers alpha by 0.05 every
 * 0.1 seconds, reaching 0 in about 2 seconds.
 */
using UnityEngine;
using System.Collections;

public class WordsAlpha : MonoBehaviour
{
    private CanvasGroup fadeCanvasGroup;
    private float alpha;
    private Coroutine delayRoutine;

    private void Start()
    {
        fadeCanvasGroup = GetComponent<CanvasGroup>();
    }

    public void Run()
    {
        // Stopping the pending delay and any fade first makes a new Run restart the full 3-second
        // hold.
        if (delayRoutine != null)
        {
            StopCoroutine(delayRoutine);
        }
        CancelInvoke("Fade");
        alpha = 1f;
        fadeCanvasGroup.alpha = alpha;
        delayRoutine = StartCoroutine(Delay());
    }

    private IEnumerator Delay()
    {
        yield return new WaitForSeconds(3f);
        InvokeRepeating("Fade", 0.001f, 0.1f);
    }
    
    private void Fade()
    {
        alpha -= 0.05f;

        if (alpha < 0f)
        {
            alpha = 0f;
            fadeCanvasGroup.alpha = alpha;
            CancelInvoke("Fade");
        }
        else
        {
            fadeCanvasGroup.alpha = alpha;
        }
    }
}
