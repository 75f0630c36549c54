/*
 * Displays text vertically by inserting a line break after every character except the last, while
 * the text getter returns the unmodified string.
 */
using DG.Tweening;
using JPush;
using UnityEngine;
using UnityEngine.UI;

public class VerticalText : Text
{
    private string o_text;
    
    public override string text
    {
        get
        {
            return o_text;
        }
        set
        {
            if (value != string.Empty)
            {
                o_text = value;
                string n_text = string.Empty;
                for (int i = 0; i < value.Length; i++)
                {
                    if (i != value.Length - 1)
                    {
                        // "ABC" becomes A, newline, B, newline, C in m_Text, which is what gets
                        // rendered.
                        n_text += value.Substring(i, 1) + "\n" ;
                    }
                    else
                    {
                        n_text += value.Substring(i, 1);
                    }
                }
                m_Text = n_text;

                this.SetVerticesDirty();
                this.SetLayoutDirty();
            }
            else
            {
                // An empty value clears both the stored and the rendered copy.
                o_text = m_Text = value;
                this.SetVerticesDirty();
            }

        }
    }
}
