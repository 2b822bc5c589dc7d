/*
 * When the language setting is 1, replaces each label with its Chinese string and points every
 * scroll view at its Chinese content; otherwise the scene's text is left as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Lanuages : MonoBehaviour
{
    public Text [] component;
    public string [] textChinese;
    public ScrollRect[] scrollRect;
    public GameObject[] contentEn, contentCh;

    private void Start () {
        if (DataBase.dataBaseScript.language == 1) {
            // Arrays are matched by index, so textChinese needs at least as many entries as
            // component.
            for (int i =0; i < component.Length; i++) {
                component[i].text = textChinese[i];
            }
            for (int i = 0; i < scrollRect.Length; ++i) {
                contentEn[i].SetActive(false);
                contentCh[i].SetActive(true);
                scrollRect[i].content = contentCh[i].GetComponent<RectTransform>();
            }
        }
    }
}
