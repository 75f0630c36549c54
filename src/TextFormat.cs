using UnityEngine;
using UnityEngine.UI;

public class TextFormat : MonoBehaviour {

	// Use this for initialization

    public Text Placeholder;
    private Text FormatText;
	void Start () {
        FormatText = GetComponent<Text>();
        FormatText.enabled = Placeholder.enabled;
	}
	
	// Update is called once per frame
	void Update () {
        FormatText.enabled = Placeholder.enabled;
	}
}
