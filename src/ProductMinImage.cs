/*
 * Shows a product thumbnail: setting ImagePath starts loading that local file into ProductImage,
 * or logs the path and error on failure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProductMinImage : MonoBehaviour
{
	[SerializeField]
	public Image ProductImage;
	public	string ImagePath{
		set{
			// Stopping earlier loads keeps an older, slower load from overwriting the newest
			// image.
			StopAllCoroutines();
			StartCoroutine(LoadImage(value));
		}
	}

	private	IEnumerator LoadImage(string path){
		WWW LoadTexture = new WWW("file://"+GlobalClass.EscapeURL(path));
		yield return LoadTexture;
		if(string.IsNullOrEmpty(LoadTexture.error)){
			ProductImage.sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture,70,70);
		}else{
			Debug.Log(path);
			Debug.Log(LoadTexture.error);
		}
		LoadTexture = null;
		Resources.UnloadUnusedAssets();
	}
}
