using UnityEngine;
using UnityEngine.UI;

public class TextAnim : MonoBehaviour
{
	public string MessageStr;
	private float shotIndex;
	private Text MessageText;

	void Start ()
	{
		MessageText = GetComponent<Text> ();
		MessageText.text = MessageStr;
	}

	void Update ()
	{		
		shotIndex += Time.deltaTime;
		if (shotIndex > 0 && shotIndex < 0.5f) {
			MessageText.text = MessageStr;
		} else if (shotIndex >= 0.5f && shotIndex < 1) {
			MessageText.text = MessageStr + ".";
		} else if (shotIndex >= 1f && shotIndex < 1.5f) {
			MessageText.text = MessageStr + "..";
		} else if (shotIndex >= 1.5f && shotIndex < 2f) {
			MessageText.text = MessageStr + "...";
		} else if (shotIndex >= 2f) {
			shotIndex = 0;
		}
	}
}
