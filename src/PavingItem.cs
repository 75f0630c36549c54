/*
 * Renumbers the rows under its ProductList child and sizes itself to match, doing the work in
 * Update only when the list's height has changed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class PavingItem : MonoBehaviour
{
    private float Height;
    void Update()
    {
        float ListHeight = transform.Find("ProductList").GetComponent<RectTransform>().sizeDelta.y;
        if (ListHeight != Height)
        {
            for (int i = 0; i < transform.Find("ProductList").childCount; i++)
            {
                // Labels run 1 to n in child order, and only the last row hides its Line.
                transform.Find("ProductList").GetChild(i).Find("Num/Text").GetComponent<Text>().text = (i + 1).ToString();
                if (i == transform.Find("ProductList").childCount - 1)
                {
                    transform.Find("ProductList").GetChild(i).transform.Find("Line").gameObject.SetActive(false);
                }
                else
                {
                    transform.Find("ProductList").GetChild(i).transform.Find("Line").gameObject.SetActive(true);
                }
            }
            // Storing Height stops the pass from repeating every frame.
            GetComponent<LayoutElement>().minHeight = ListHeight;
            Height = ListHeight;
        }
    }
}
