/*
 * Waits one frame so SizeRect's layout is computed, then sets this LayoutElement's preferred
 * height to that text's preferred height plus 10.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TypeSize : MonoBehaviour
{
	void Start ()
	{
		StartCoroutine (IStart ());
	}

	public Text SizeRect;
	IEnumerator IStart ()
	{
		yield return null;
		GetComponent<LayoutElement> ().preferredHeight = SizeRect.preferredHeight + 10;
	}
}
