/*
 * Once at Start, in the editor as well, widens this background to its Label's preferred width plus
 * 20 and keeps its height.
 */
using UnityEngine;


using UnityEngine.UI;

[ExecuteInEditMode]
public class TextBGSize : MonoBehaviour
{

    void Start()
    {
        GetComponent<RectTransform>().sizeDelta = new Vector2(this.transform.Find("Label").GetComponent<Text>().preferredWidth + 20, GetComponent<RectTransform>().sizeDelta.y);
    }
}
