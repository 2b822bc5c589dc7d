/*
 * Animates a build beam. StartBuild and CancelBuild switch isStart, toggle the side effects at
 * once, and schedule the main line to appear after two seconds or disappear after half a second.
 * Meanwhile Update eases the LineRenderer width toward 2 or 0.1 every frame.
 */
using UnityEngine;
using System.Collections;

public class BuildEffect : MonoBehaviour
{

    public GameObject lineMain;
    public GameObject lineOthers;
    public GameObject lineParticles;

    public LineRenderer lineRenderer;
    bool isStart;
    float lineWidth = 0.1f;    

    void Update()
    {
        if(isStart)
        {
            lineWidth = Mathf.Lerp(lineWidth, 2, Time.deltaTime * 15);
            lineRenderer.SetWidth(lineWidth, lineWidth);
        }
        else
        {
            lineWidth = Mathf.Lerp(lineWidth, 0.1f, Time.deltaTime * 15);
            lineRenderer.SetWidth(lineWidth, lineWidth);
        }
    }

    public void StartBuild()
    {
        // The guard ignores repeated calls, so a build that is already running does not restart
        // its delay.
        if(!isStart)
        {
            isStart = true;
            lineOthers.SetActive(true);
            lineParticles.SetActive(true);
            // Both coroutines are stopped by name, so a pending start or cancel cannot later
            // override the newer state.
            StopCoroutine("StartBuildDelay");
            StopCoroutine("CancelBuildDelay");
            StartCoroutine("StartBuildDelay");
        }
    }

    public void CancelBuild()
    {
        if(isStart)
        {
            isStart = false;
            lineOthers.SetActive(false);
            lineParticles.SetActive(false);
            StopCoroutine("StartBuildDelay");
            StopCoroutine("CancelBuildDelay");
            StartCoroutine("CancelBuildDelay");
        }
    }

    IEnumerator StartBuildDelay()
    {
        yield return new WaitForSeconds(2);
        lineMain.SetActive(true);
        // The width falls back to 0.1 when the main line appears, so the line grows again from
        // thin.
        lineWidth = 0.1f;
    }

    IEnumerator CancelBuildDelay()
    {
        yield return new WaitForSeconds(0.5f);
        lineMain.SetActive(false);
    }
}
