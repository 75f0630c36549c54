/*
 * Shows a texture and a title in front of a camera that renders into a RenderTexture, reads that
 * frame back into a Texture2D, hands it to the callback and destroys the camera object. Init holds
 * the live instance: Creat reuses it and restarts the capture, otherwise it instantiates
 * CreateImageCamera, whose Awake sets Init and whose Start begins the capture. A null callback
 * makes Creat do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class CreateImageView : MonoBehaviour
{
    public RawImage ShowImage;
    public Text Title;
    private RenderTexture RTexture;
    private UnityAction<Texture2D> CallBack;
    public static void Creat(Texture2D _Texture, string _title, UnityAction<Texture2D> _callback)
    {
        if (_callback != null)
        {
            if (Init == null)
            {
                GameObject cameraObject = (GameObject)GameObject.Instantiate(Resources.Load("CreateImageCamera"));
                cameraObject.GetComponent<CreateImageView>().ShowImage.texture = _Texture;
                cameraObject.GetComponent<CreateImageView>().Title.text = _title;
                cameraObject.GetComponent<CreateImageView>().CallBack = _callback;
            }
            else
            {
                Init.Title.text = _title;
                Init.ShowImage.texture = _Texture;
                Init.CallBack = _callback;
                Init.StartCoroutine("IGetRTexture");
            }
        }

    }

    public static CreateImageView Init;
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
            RTexture = this.GetComponent<Camera>().targetTexture;
        }
    }
    // Use this for initialization
    void Start()
    {
        StartCoroutine("IGetRTexture");
    }

    IEnumerator IGetRTexture()
    {
        // Waiting until the end of the second frame gives the camera time to render the newly
        // assigned image and title before the read.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // ReadPixels copies from RenderTexture.active, so the target is made active first and
        // cleared afterwards; RGB24 drops alpha.
        RenderTexture.active = RTexture;
        Texture2D snapshot = null;
        int h = RTexture.height;
        int w = RTexture.width;
        snapshot = new Texture2D(w, h, TextureFormat.RGB24, false);
        snapshot.ReadPixels(new Rect(0, 0, w, h), 0, 0);

        RenderTexture.active = null;
        snapshot.filterMode = FilterMode.Point;
        snapshot.Apply();
        CallBack(snapshot);
        // After destruction Unity's overloaded null check makes Init compare equal to null, so the
        // next Creat instantiates a fresh camera.
        Destroy(Init.gameObject);
    }
}
