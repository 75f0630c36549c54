/*
 * Loads an image from ImagePath on demand and shows it in ImageBase, driven by the IsLoadImage
 * property: setting true starts the LoadFile coroutine, and setting false stops it and clears and
 * hides the image.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
public class ImageItem : MonoBehaviour
{
    public string ImagePath;
    private bool _isLoadImage = false;
    public bool IsLoadImage
    {
        get
        {
            return _isLoadImage;
        }
        set
        {
            if (value == true)
            {
                // Loading starts only on a false-to-true change, so repeated true assignments do
                // not start a second download.
                if (!_isLoadImage)
                {
                    StartCoroutine("LoadFile");
                }
            }
            else
            {
                StopCoroutine("LoadFile");
                ImageBase.GetComponent<Image>().sprite = null;
                ImageBase.gameObject.SetActive(false);
            }
            _isLoadImage = value;
        }
    }
    public Image ImageBase;
    public Vector2 Size;
    IEnumerator LoadFile()
    {
        WWW Load = new WWW(ImagePath);
        yield return Load;
        if (string.IsNullOrEmpty(Load.error))
        {
            // Size is floored to whole pixels before it is passed to ImageTool, e.g. 120.7 by 80.2
            // becomes 120 by 80.
            ImageBase.GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(Load.texture, Mathf.FloorToInt(Size.x), Mathf.FloorToInt(Size.y), true, true, false);
            ImageBase.gameObject.SetActive(true);
        }
        else
        {
            // On a failed load the image is still shown with its current sprite, and the error is
            // only logged.
            ImageBase.gameObject.SetActive(true);
            Debug.Log(Load.error);

        }
        Load.Dispose();
    }
}
