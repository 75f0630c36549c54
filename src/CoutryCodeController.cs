/*
 * Opens a country-code picker prefab that slides down into view, writes the clicked button's label
 * into a target Text, then slides out and destroys itself. OpenCoutryCode sets the target and the
 * display mode before Start runs, and IStart waits one frame before starting the tween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CoutryCodeController : MonoBehaviour
{
	public RectTransform Windows;
	private Text ContryCodeText;
	private bool IsShowCoutry = true;
	public static void OpenCoutryCode(Text CoutryCodeText,bool IsShowCoutry)
	{
		GameObject canvas = (GameObject)GameObject.Instantiate(Resources.Load("CoutryCodeCanvas"));
		canvas.name = "CoutryCodeCanvas";
		canvas.GetComponent<CoutryCodeController>().ContryCodeText = CoutryCodeText;
		canvas.GetComponent<CoutryCodeController>().IsShowCoutry = IsShowCoutry;
	}
	// Use this for initialization
	void Start()
	{
		StartCoroutine(IStart());

	}

	IEnumerator IStart()
	{
		yield return null;
		Windows.DOAnchorPosY(0, 0.3f);
	}

	public void Code_Click(Button Btn)
	{
		// Without a target Text a click neither writes anything nor closes the picker.
		if (ContryCodeText != null)
		{
			if (IsShowCoutry)
			{
				ContryCodeText.text = Btn.transform.Find("Text").GetComponent<Text>().text;
			}
			else
			{
				// Keeps only the second space-separated token, so a label "Name +1" yields "+1"; a
				// label with no space throws.
				ContryCodeText.text = Btn.transform.Find("Text").GetComponent<Text>().text.Split(' ')[1];
			}
			Close();
		}
	}
	public void Close()
	{
		Windows.DOAnchorPosY(700, 0.3f).OnComplete(() =>
		{
			Destroy(this.gameObject);
		}
		);
	}
}
