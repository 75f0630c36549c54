/*
 * Pages customer rows for PageListBase: it fills row objects from CustomerData, resets them when
 * they are recycled, and slides the list 900 units sideways on page change. The customer picked
 * through a row's toggle is kept in public fields that CustomerViewer.Sumbit reads. It also sends
 * delete requests to the server. After a delete, or after a row's save, both its own Items and the
 * viewer's master list are updated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class CustomerPage : PageListBase {
    public CustomerViewer CViewer;
    /// <summary>
    /// Last selected customer, copied from the row's texts in Select; the id is the row's
    /// GameObject name.
    /// </summary>
    public string CustomerID;
    public string CustomerName;
    public string CustomerPhone;
    public string CustomerAddress;
    /// <summary>
    /// Returns a row to its blank state for reuse: hidden, renamed to the template name, toggle off
    /// and enabled again, texts and inputs empty, panel closed, and edit mode off. It also clears
    /// the shared open-panel row, even if that was another row.
    /// </summary>
    public override void ClearItem(GameObject Item) {
        Item.SetActive(false);
        Item.name = "CustomerBase";
        Item.transform.Find("CustomerInformation/Select").GetComponent<Toggle>().isOn = false;
        Item.transform.Find("CustomerInformation/Select").GetComponent<Toggle>().interactable = true;
        Item.transform.Find("CustomerInformation/NameText").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("CustomerInformation/PhoneText").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("CustomerInformation/AddressText").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("CustomerEdit/NameInputField").GetComponent<InputField>().text = string.Empty;
        Item.transform.Find("CustomerEdit/PhoneInputField").GetComponent<InputField>().text = string.Empty;
        Item.transform.Find("CustomerEdit/AddressInputField").GetComponent<InputField>().text = string.Empty;
        Item.GetComponent<Customer>().ButtonPanel.gameObject.SetActive(false);
        Item.GetComponent<Customer>().ButtonPanel.anchoredPosition = new Vector2(0, 0);
        Item.GetComponent<Customer>().IsShow = false;
        Customer.ShowCustomerBase = null;
        Item.GetComponent<Customer>().IsEdit = false;
    }
    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete) {
        // Slides the list container to local x -900 over AnimSpeed, then calls Complete; the
        // previous-page version below mirrors this at +900.
        List.GetComponent<RectTransform>().DOLocalMoveX(-900, AnimSpeed).OnComplete(delegate () {
            Complete();
        });
    }
    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete) {
        List.GetComponent<RectTransform>().DOLocalMoveX(900, AnimSpeed).OnComplete(delegate () {
            Complete();
        });
    }
    /// <summary>
    /// ItemData must be a CustomerData or the cast throws. The id becomes the object name, which
    /// later serves as the key for selecting, saving and deleting.
    /// </summary>
    public override void SetItem(GameObject ItemObject, object ItemData) {
        CustomerData data = (CustomerData)ItemData;
        ItemObject.name = data.Id;
        ItemObject.transform.Find("CustomerInformation/NameText").GetComponent<Text>().text = data.CustomerName;
        ItemObject.transform.Find("CustomerInformation/PhoneText").GetComponent<Text>().text = data.CustomerPhone;
        ItemObject.transform.Find("CustomerInformation/AddressText").GetComponent<Text>().text = data.CustomerAddress;
        ItemObject.SetActive(true);
    }
    /// <summary>
    /// Once the toggle is on, it is made non-interactive so the user cannot switch it off;
    /// ClearItem turns it off again. The row root is the toggle's grandparent, whose name is the
    /// id.
    /// </summary>
    public void Select(Toggle Tog) {
        if (Tog.isOn == true) {
            Tog.interactable = false;
            CustomerID = Tog.transform.parent.parent.name;
            CustomerName = Tog.transform.parent.Find("NameText").GetComponent<Text>().text;
            CustomerPhone = Tog.transform.parent.Find("PhoneText").GetComponent<Text>().text;
            CustomerAddress = Tog.transform.parent.Find("AddressText").GetComponent<Text>().text;
        }
        else {
            Tog.interactable = true;
        }
    }
    /// <summary>
    /// Dropping a row from the front of the page only resets it.
    /// </summary>
    public override void DeleteFirstItem(GameObject Item) {
        ClearItem(Item);
    }
    public void DeleteNetWorkItem(GameObject Item) {
        DeleteNetWork(Item);
    }
    /// <summary>
    /// Sends the row's id and the current user name. On a "1" reply, the row's panel is snapped
    /// shut, the id is removed from the viewer's master list, and the base class DeleteItem removes
    /// the row from the page.
    /// </summary>
    void DeleteNetWork(GameObject item) {
        WWWForm form = new WWWForm();
        form.AddField("a", "delcustomer");
        form.AddField("cid", item.name);
        form.AddField("username", UserDataHelper.User_Name);
        WWW w = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("删除客户中...", w, delegate (WWW WWWResult) {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error)) {
                string[] Msg = WWWResult.text.Split('*');
                switch (Msg[0]) {
                    case "1":
                        UguiMessageBox.Show("提示", "删除客户成功");
                        item.GetComponent<Customer>().HideEdit();
                        CViewer.DeleteCustomer(item.name);
                        DeleteItem(item);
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
    /// <summary>
    /// Replaces the row's entry at its index in Items, then updates the viewer's master copy so a
    /// later search still shows the edit.
    /// </summary>
    public void UpdateItem(GameObject Item,string cName,string cPhone,string cAddress) {
        Items[GetIndexInItems(Item)] = new CustomerData(Item.name, cName, cPhone, cAddress);
        CViewer.UpdateCustomer(Item.name, cName, cPhone, cAddress);
    }
}
