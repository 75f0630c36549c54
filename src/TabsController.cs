/*
 * Switches content panels from a row of toggles: the panel named like the toggle that turned on is
 * shown, the rest are hidden, and then TabValueChange fires. Setting Index from code turns on the
 * toggle at that child position of Header, so the toggle order must match the Tabs order.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class TabsController : MonoBehaviour
{
    public GameObject[] Tabs;

    public RectTransform Header;

    private int index = 0;

    public int Index
    {
        set
        {
            // Out-of-range values are ignored, and Header falls back to this object's
            // RectTransform.
            if (value < Tabs.Length && value >= 0)
            {
                index = value;
                if (Header == null)
                {
                    Header = GetComponent<RectTransform>();
                }
                Header.GetChild(index).GetComponent<Toggle>().isOn = true;
            }
        }
        get
        {
            return index;
        }
    }
    public UnityEvent TabValueChange;
    private void Start()
    {
        if (Tabs.Length > 0)
        {
            for (int i = 0; i < Tabs.Length; i++)
            {
                Tabs[i].SetActive(i == Index);
            }
        }
    }
    public void ChangeTab(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Index = -1;
            // The active toggle becomes non-interactable so it cannot be clicked off; it is
            // enabled again when it turns off.
            Tog.interactable = false;
            for (int i = 0; i < Tabs.Length; i++)
            {
                if (Tabs[i].name == Tog.name)
                {
                    Index = i;
                    Tabs[i].SetActive(true);
                }
                else
                {
                    Tabs[i].SetActive(false);
                }
            }
            if (TabValueChange != null)
            {
                TabValueChange.Invoke();
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }
}
