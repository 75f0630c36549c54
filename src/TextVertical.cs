/*
 * Stacks a Text component's characters vertically by putting a line break between each pair, so
 * "ABC" becomes "A\nB\nC".
 */
using UnityEngine.UI;
using UnityEngine;

public class TextVertical : MonoBehaviour {
	void Start(){
		SetVerticalText (GetComponent<Text> ().text);
	}
	public void SetVerticalText(string text)
	{
		string nText = string.Empty;
		for (int i = 0; i < text.Length; i++)
		{
			if (i != text.Length - 1)
			{
				nText =nText + text.Substring(i,1) + "\n";
			}
			else
			{
				nText += text.Substring(i,1);//最后一个不用换行
			}
		}
		GetComponent<Text>().text= nText;
	}

}
