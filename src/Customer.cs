/*
 * Drives one customer row in a list: a horizontal swipe slides a hidden action panel in or out,
 * edit mode swaps the read-only texts for input fields, and saving posts the edited values to the
 * server. The static ShowCustomerBase holds the one row whose panel is open. While it is set, a
 * left swipe on another row does nothing until that panel is closed by a right swipe, a click on
 * any row, Edit_Click or HideEdit. Edit_Click has to run before Save_Click, because saving
 * compares the inputs with the displayed texts. A successful save updates the texts, informs the
 * owning CustomerPage and leaves edit mode through EndEdit_Click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
public class Customer : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler {
    /// <summary>
    /// Action panel that slides left by its own width to open and back to anchored x 0 to close; it
    /// is deactivated while closed.
    /// </summary>
    public RectTransform ButtonPanel;
    /// <summary>
    /// Pointer x where the current drag began, compared against the end position in OnEndDrag.
    /// </summary>
    float OldX;
    public bool IsShow;
    /// <summary>
    /// Shared by all rows: set only when an open tween finishes and cleared when a close tween
    /// finishes or the panel is snapped shut.
    /// </summary>
    public static Customer ShowCustomerBase;
    Text NameText, PhoneText, AddressText;
    InputField NameInput, PhoneInput, AddressInput;
    /// <summary>
    /// While true, swipes are ignored so the action panel cannot open over the edit fields.
    /// </summary>
    public bool IsEdit;   
    void Awake () {
        // Child paths are fixed; a row without these children makes Find return null and
        // GetComponent throw.
        NameText = transform.Find("CustomerInformation/NameText").GetComponent<Text>();
        PhoneText = transform.Find("CustomerInformation/PhoneText").GetComponent<Text>();
        AddressText = transform.Find("CustomerInformation/AddressText").GetComponent<Text>();
        NameInput = transform.Find("CustomerEdit/NameInputField").GetComponent<InputField>();
        PhoneInput = transform.Find("CustomerEdit/PhoneInputField").GetComponent<InputField>();
        AddressInput = transform.Find("CustomerEdit/AddressInputField").GetComponent<InputField>();
    }
    public void OnBeginDrag(PointerEventData eventData) {
        OldX = eventData.position.x;
    }
    /// <summary>
    /// Left empty, but Unity sends begin and end drag events only to objects that also implement
    /// IDragHandler.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {
        
    }
    public void OnEndDrag(PointerEventData eventData) {
        if (IsEdit) {
            return;
        }
        float NewX = eventData.position.x;
        // A swipe counts only past 10 pixels: starting at x 300, ending at 315 gives +15 and
        // closes an open panel, while ending at 295 gives -5 and does nothing.
        if (NewX - OldX > 10) {            
            if (IsShow) {
                ButtonPanel.DOAnchorPos(new Vector2(0, 0), 0.3f, true).OnComplete(() => {
                    ButtonPanel.gameObject.SetActive(false);
                    IsShow = false;
                    ShowCustomerBase = null;
                });
            }
        }
        else if (NewX - OldX < -10) {
            // Opens only when no row has a panel open. The panel is activated before the tween so
            // the slide is visible, then moved left by its width, e.g. width 240 ends at x -240.
            if (!IsShow && ShowCustomerBase == null) {
                ButtonPanel.gameObject.SetActive(true);
                ButtonPanel.DOAnchorPos(new Vector2(-1 * ButtonPanel.sizeDelta.x, 0), 0.3f, true).OnComplete(() => {
                    IsShow = true;
                    ShowCustomerBase = this;
                });
            }
        }
    }
    /// <summary>
    /// A click on any row closes whichever row's panel is open, not necessarily this one.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        if (ShowCustomerBase) {
            if (ShowCustomerBase.IsShow) {
                ShowCustomerBase.ButtonPanel.DOAnchorPos(new Vector2(0, 0), 0.3f, true).OnComplete(() => {
                    ShowCustomerBase.ButtonPanel.gameObject.SetActive(false);
                    ShowCustomerBase.IsShow = false;
                    ShowCustomerBase = null;
                });
            }
        }
    }
    /// <summary>
    /// Copies the displayed values into the inputs so Save_Click can detect changes, and snaps the
    /// panel shut without animation.
    /// </summary>
    public void Edit_Click() {
        transform.Find("CustomerInformation").gameObject.SetActive(false);
        transform.Find("CustomerEdit").gameObject.SetActive(true);
        NameInput.text = NameText.text;
        PhoneInput.text = PhoneText.text;
        AddressInput.text = AddressText.text;
        ButtonPanel.gameObject.SetActive(false);
        ButtonPanel.anchoredPosition = new Vector2(0, 0);
        IsShow = false;
        ShowCustomerBase = null;
        IsEdit = true;
    }
    /// <summary>
    /// Empties the inputs without writing them back to the texts, so leaving this way discards
    /// unsaved edits.
    /// </summary>
    public void EndEdit_Click() {
        transform.Find("CustomerInformation").gameObject.SetActive(true);
        transform.Find("CustomerEdit").gameObject.SetActive(false);
        NameInput.text = string.Empty;
        PhoneInput.text = string.Empty;
        AddressInput.text = string.Empty;
        IsEdit = false;
    }
    public void HideEdit() {
        ButtonPanel.anchoredPosition = new Vector2(0, 0);
        ButtonPanel.gameObject.SetActive(false);
        IsShow = false;
        ShowCustomerBase = null;
    }
    /// <summary>
    /// Checks name, then phone, then address, and reports the first empty one. A request is sent
    /// only when all three are filled and at least one differs from its displayed text.
    /// </summary>
    public void Save_Click() {
        if (NameInput.text != string.Empty) {
            if (PhoneInput.text != string.Empty) {
                if (AddressInput.text != string.Empty) {
                    if (NameInput.text != NameText.text || PhoneInput.text != PhoneText.text || AddressInput.text != AddressText.text) {
                        // The GameObject name serves as the customer id; CustomerPage.SetItem
                        // assigns it.
                        SaveNetwork(name, NameInput.text, PhoneInput.text, AddressInput.text);
                    }
                    else {
                        UguiMessageBox.Show("提示", "信息没有变动");
                    }
                }
                else {
                    UguiMessageBox.Show("提示", "请输入地址");
                }
            }
            else {
                UguiMessageBox.Show("提示", "请输入联系电话");
            }
        }
        else {
            UguiMessageBox.Show("提示", "请输入姓名");
        }
    }
    /// <summary>
    /// Posts the fields behind a modal waiting box. The reply is split on '*': the first part is
    /// the status code, and for "-1" the second part is the message shown.
    /// </summary>
    void SaveNetwork(string Id, string cName, string cPhone, string cAddress) {
        WWWForm form = new WWWForm();
        form.AddField("a", "editcustomer");
        form.AddField("id", Id);
        form.AddField("customername", cName);
        form.AddField("customerphone", cPhone);
        form.AddField("customeraddress", cAddress);
        WWW w = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("保存中...", w, delegate (WWW WWWResult) {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error)) {
                string[] Msg = WWWResult.text.Split('*');
                switch (Msg[0]) {
                    case "1":
                        UguiMessageBox.Show("提示", "保存成功");
                        NameText.text = cName;
                        PhoneText.text = cPhone;
                        AddressText.text = cAddress;
                        // Assumes the row sits two levels below the CustomerPage, which refreshes
                        // its cached item data and the viewer's master list.
                        transform.parent.parent.GetComponent<CustomerPage>().UpdateItem(gameObject, cName, cPhone, cAddress);
                        EndEdit_Click();
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", Msg[1]);
                        break;
                    default:
                        UguiMessageBox.Show("提示", "系统故障，请重试");
                        break;
                }
            }
            else {
                UguiMessageBox.Show("提示", "网络连接错误");
            }
        });
    }
}
