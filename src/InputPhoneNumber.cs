/*
 * Implements an on-screen numeric keypad dialog. Each key button's GameObject name is the text it
 * enters, the typed string is mirrored into a Text with the placeholder shown only when it is
 * empty, and OK passes the string to the callback and destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InputPhoneNumber : MonoBehaviour
{
	private UnityAction<string> CallBack;
	public Text Placeholder;
	public Text TextComponent;
	public int CharacterLimit;
	private string _text = string.Empty;

	public static void Show (UnityAction<string> _callBack)
	{
		GameObject go = Instantiate (Resources.Load ("InputPhoneCanvas")) as GameObject;
		go.GetComponent<InputPhoneNumber> ().CallBack = _callBack;
	}

	public void  Ok_Click ()
	{
		if (CallBack != null) {
			CallBack (_text);
		}
		Destroy (gameObject);
	}

	public void Cancel_Click ()
	{
		Destroy (gameObject);
	}

	public void Keyboard_Click (GameObject go)
	{
		InputChar (go.name);
	}

	public void InputChar (string text)
	{
		switch (text) {
		case "AC":
			_text = string.Empty;
			break;
		case "Del":
			if (_text.Length > 0) {
				_text = _text.Remove (_text.Length - 1, 1);
			}
			break;
		case "0":
			// A lone "0" cannot be followed by another zero.
			if (_text.Length == 1 && _text.Substring (0, 1) == "0") {
				return;
			}
			// A CharacterLimit of zero or less means no length limit.
			if (CharacterLimit > 0) {
				if (_text.Length + 1 <= CharacterLimit) {	
					if (_text.Contains (".")) {
						// Once a "." is present, at most two characters may follow it. Example: in
						// "1.5" the dot is at 1 and the length is 3, and 1 > 0, so a digit is
						// added; at "1.50" the test 1 > 1 fails.
						if (_text.IndexOf (".") > _text.Length - 3) {
							_text += "0";
						}
					} else {
						_text += "0";
					}
				}
			} else {
				if (_text.Contains (".")) {
					if (_text.IndexOf (".") > _text.Length - 3) {
						_text += "0";
					}
				} else {
					_text += "0";
				}
			}
			break;
		default:
			// Any other key replaces a lone "0" instead of appending, so "0" then "5" gives "5".
			if (_text.Length == 1 && _text.Substring (0, 1) == "0") {
				if (CharacterLimit > 0) {
					if (_text.Length + 1 <= CharacterLimit) {
						_text = text;
					}
				} else {
					_text = text;
				}
			} else {
				if (CharacterLimit > 0) {	
				if (_text.Length + 1 <= CharacterLimit) {	
						if (_text.Contains (".")) {
							if (_text.IndexOf (".") > _text.Length - 3) {
								_text += text;
							}
						} else {
							_text += text;
						}
					}
				} else {
					if (_text.Contains (".")) {
						if (_text.IndexOf (".") > _text.Length - 3) {
							_text += text;
						}
					} else {
						_text += text;
					}
				}
			}
			break;
		}
		TextComponent.text = _text;
		if (!string.IsNullOrEmpty (_text)) {
			if (Placeholder != null) {
				Placeholder.enabled = false;
			}
		} else {
			if (Placeholder != null) {
				Placeholder.enabled = true;
			}
		}
	}
}
