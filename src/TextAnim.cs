/*
 * Animates a Text as MessageStr followed by zero, one, two, then three dots, changing every half
 * second and restarting after two seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextAnim : MonoBehaviour
{
	public string MessageStr;
	private float elapsed;
	private Text MessageText;

	void Start ()
	{
		MessageText = GetComponent<Text> ();
		MessageText.text = MessageStr;
	}

	void Update ()
	{		
		elapsed += Time.deltaTime;
		if (elapsed > 0 && elapsed < 0.5f) {
			MessageText.text = MessageStr;
		} else if (elapsed >= 0.5f && elapsed < 1) {
			MessageText.text = MessageStr + ".";
		} else if (elapsed >= 1f && elapsed < 1.5f) {
			MessageText.text = MessageStr + "..";
		} else if (elapsed >= 1.5f && elapsed < 2f) {
			MessageText.text = MessageStr + "...";
		} else if (elapsed >= 2f) {
			// On the frame that passes two seconds only the timer resets, so the text keeps its
			// three dots for that frame.
			elapsed = 0;
		}
	}
}
