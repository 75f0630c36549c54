/*
 * Every frame, shows each scrollbar of this object's ScrollRect only while its size is below 0.99,
 * that is while the content overflows the view, and hides it otherwise; missing scrollbars are
 * skipped.
 */
using UnityEngine.UI;

using UnityEngine;

public class ScrollRectScroll : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		ScrollRect SRT= GetComponent<ScrollRect>();
        if (SRT.horizontalScrollbar!=null)
        {
            if(SRT.horizontalScrollbar.size<0.99f)
            {
                SRT.horizontalScrollbar.gameObject.SetActive(true);
            }
            else
            {
                SRT.horizontalScrollbar.gameObject.SetActive(false);
            }
        }
        if (SRT.verticalScrollbar!= null)
        {
            if (SRT.verticalScrollbar.size < 0.99f)
            {
                SRT.verticalScrollbar.gameObject.SetActive(true);
            }
            else
            {
                SRT.verticalScrollbar.gameObject.SetActive(false);
            }
        }
    }
}
