/*
 * Runs one product row of the order list. It turns edits to the price, quantity and note fields
 * into the Price, Sum and Note values that OrderController reads. After a price or quantity change
 * it raises PriceChange so the listener can recompute the order total.
 */
using UnityEngine;
using UnityEngine.UI;


public class OrderProduct : MonoBehaviour
{
    public delegate void PriceChangeEventHandler();
    public event PriceChangeEventHandler PriceChange;


    private InputField PriceInput;
    private InputField SumInput;
    private InputField NoteInput;
    private Text ZengZhiText;

    public float Price = 0;
    public int Sum = 1;
    public string Note = string.Empty;

    public float ZengZhi = 0;
    public string ZengZhiString = string.Empty;

    private void Awake()
    {
        PriceInput = transform.Find("PriceInputField").GetComponent<InputField>();
        SumInput = transform.Find("SumInputField").GetComponent<InputField>();
        NoteInput = transform.Find("NoteInputField").GetComponent<InputField>();
        // Some rows have no ZengZhi/Text child. A failed Find leaves ZengZhiText null, and
        // SetZengZhi then does nothing.
        try
        {
            ZengZhiText = transform.Find("ZengZhi/Text").GetComponent<Text>();

        }
        catch
        { 
        }
        // When the seventh character of the permissions string is "1", the price field is
        // read-only.
        if (UserDataHelper.Permissions.Substring(6, 1) == "1")
        {
            PriceInput.readOnly = true;
        }
    }
    public void SetZengZhi(float zzprice, string zztext)
    {
        if (ZengZhiText != null)
        {
            // Empty text is replaced by a fixed placeholder before it is shown and stored.
            ZengZhiString = zztext == string.Empty ? "无" : zztext;
            ZengZhiText.text = ZengZhiString;
            ZengZhi = zzprice;
        }
    }
    public void PriceEndEdit()
    {
        if (PriceInput == null)
        {
            return;
        }
        // TryParse writes Price directly; if parsing fails, both the text and Price become 0.
        if (!float.TryParse(PriceInput.text, out Price))
        {
            PriceInput.text = "0";
            Price = 0;
        }
        if (PriceChange != null)
        {
            PriceChange();
        }
    }

    public void PriceEdit()
    {
        if (PriceInput == null)
        {
            return;
        }
        // Same trimming as OtherExpensesEdit in OrderController: at most two decimals, and one
        // leading zero is dropped unless a dot follows it.
        if (PriceInput.text.Contains(".") && PriceInput.text.IndexOf(".") < PriceInput.text.Length - 2)
        {
            PriceInput.text = PriceInput.text.Substring(0, PriceInput.text.IndexOf(".") + 3);
        }
        if (PriceInput.text.Length > 1 && PriceInput.text.Substring(0, 1) == "0" && PriceInput.text.Substring(1, 1) != ".")
        {
            PriceInput.text = PriceInput.text.Remove(0, 1);
        }
    }

    public void SumEndEdit()
    {
        if (SumInput == null)
        {
            return;
        }
        // Text that is not a whole number, or a value below 1, resets the quantity to 1.
        if (!int.TryParse(SumInput.text, out Sum) || Sum < 1)
        {
            SumInput.text = "1";
            Sum = 1;
        }
        if (PriceChange != null)
        {
            PriceChange();
        }
    }

    public void SumEdit()
    {
        if (SumInput == null)
        {
            return;
        }
        // Removes one leading zero per call, so "05" becomes "5".
        if (SumInput.text.Length > 1 && SumInput.text.Substring(0, 1) == "0")
        {
            SumInput.text = SumInput.text.Remove(0, 1);
        }
    }

    public void ChangeSum(Button Btn)
    {
        // The button's name chooses the action: Add raises the quantity up to 999999, Minus lowers
        // it down to 1, and any other name only rewrites the field and raises PriceChange.
        switch (Btn.name)
        {
            case ("Add"):
                if (Sum < 999999)
                {
                    Sum += 1;
                }
                break;
            case ("Minus"):
                if (Sum > 1)
                {
                    Sum -= 1;
                }
                break;
        }
        SumInput.text = Sum.ToString();
        if (PriceChange != null)
        {
            PriceChange();
        }
    }

    public void NoteEndEdit()
    {
        // Strips '*' and '$', the separators of the order's product string, so a note cannot break
        // its records.
        NoteInput.text = NoteInput.text.Replace("*", string.Empty).Replace("$", string.Empty);
        Note = NoteInput.text;
    }
}
