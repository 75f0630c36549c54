/*
 * Resizes its own RectTransform to fit the user name: SetUserName sets the text and, one frame
 * later after the layout updates, sets the width to the text's preferred width plus 70.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PanelWidth : MonoBehaviour {

    public Text UserNameText;
    private RectTransform RT;
	// Use this for initialization
    void Awake()
    {
        RT = GetComponent<RectTransform>();
    }

    public void SetUserName(string username)
    {
        UserNameText.text = username;
        StartCoroutine(UpdateUI());
    }
    /// <summary>
    /// 一帧以后改变UI大小
    /// </summary>
    IEnumerator UpdateUI()
    {
        yield return null;
        RT.sizeDelta = new Vector2(UserNameText.preferredWidth+70, RT.sizeDelta.y);
    }
}
