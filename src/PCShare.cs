/*
 * Instantiates a share panel from Resources, gives it a URL, shows a texture QRTool builds from
 * that URL and copies the URL to the clipboard; the window slides in to anchored Y 0 and slides
 * out before destroying itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class PCShare : MonoBehaviour
{
    public RectTransform Windows;
    public string Url;
    public RawImage QR;

    public static void Show(string Url)
    {
        GameObject go = Instantiate(Resources.Load("Share/PCShareCanvas")) as GameObject;
        go.GetComponent<PCShare>().Url = Url;
        go.GetComponent<PCShare>().QR.texture = QRTool.CreatQRTextureForString(Url, false);
        GUIUtility.systemCopyBuffer = Url;
    }

    void Start()
    {
        StartCoroutine(IStart());
    }

    IEnumerator IStart()
    {
        yield return null;
        Windows.DOAnchorPosY(0, 0.3f);
    }

    public void CopyText()
    {
        GUIUtility.systemCopyBuffer = Url;
    }

    public void Close()
    {
        // Destruction waits until the 0.3 second slide to Y 700 has finished, so the panel is not
        // removed mid-animation.
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(() => Destroy(this.gameObject));
    }

    public void SaveQRImage()
    {
    }
}
