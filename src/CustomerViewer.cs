/*
 * Opens a modal customer picker loaded from the CustomerCanvas resource. Show instantiates it and
 * stores the callback; Start waits a frame, slides the window to y 0 and then fetches the user's
 * customers as XML. The fetched list is kept in MainItems, and each call here hands CPage.SetItems
 * a copy or a filtered subset rather than the master list itself. Sumbit passes the selected name,
 * phone and address to the callback and closes. DeleteCustomer and UpdateCustomer keep MainItems
 * in step with changes the page made on the server.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Xml;
public class CustomerViewer : MonoBehaviour {
    public RectTransform Windows;
    UnityAction<string[]> CallBack;
    public CustomerPage CPage;
    /// <summary>
    /// Master list of CustomerData from the last fetch; searches filter from this list.
    /// </summary>
    ArrayList MainItems = new ArrayList();
    /// <summary>
    /// Last search text applied, so repeated calls with unchanged input do nothing.
    /// </summary>
    string SelectText = string.Empty;
    public static void Show(UnityAction<string[]> callback) {
        GameObject canvas = Instantiate(Resources.Load("CustomerCanvas")) as GameObject;
        canvas.GetComponent<CustomerViewer>().CallBack = callback;
    }
    void Start() {
        StartCoroutine(IStart());
    }
    IEnumerator IStart() {
        // Waits one frame before starting the slide-in; the fetch starts only after the slide
        // finishes.
        yield return null;
        Windows.DOAnchorPosY(0, 0.3f).OnComplete(delegate () {
            GetCustomer();
        });
    }

    void GetCustomer() {
        WWWForm form = new WWWForm();
        form.AddField("a", "cuslist");
        form.AddField("username", UserDataHelper.User_Name);
        WWW w = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("获取客户信息...", w, delegate (WWW WWWResult) {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error)) {
                try {
                    XmlDocument xml = new XmlDocument();
                    // Disables external entity resolution while parsing the server reply.
                    xml.XmlResolver = null;
                    xml.LoadXml(WWWResult.text);
                    // Expects a root named note whose children carry id, title, phone and address
                    // attributes; a missing root or attribute throws into the catch below.
                    XmlNodeList xnl = xml.SelectSingleNode("note").ChildNodes;
                    MainItems.Clear();
                    foreach (XmlNode node in xnl) {
                        MainItems.Add(new CustomerData(node.Attributes["id"].Value, node.Attributes["title"].Value, node.Attributes["phone"].Value, node.Attributes["address"].Value));
                    }
                    CPage.SetItems(new ArrayList(MainItems));
                }
                catch {
                    UguiMessageBox.Show("提示", "服务器故障，请重试");
                }

            }
            else {
                UguiMessageBox.Show("提示", "网络连接错误");
            }
        });
    }
    public void Close() {
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(delegate () {
            Destroy(gameObject);
        });
    }
    /// <summary>
    /// Case-sensitive substring match over name, phone and address; for example, input "13" keeps
    /// every customer whose phone contains 13. Empty input restores the full list.
    /// </summary>
    public void SelectCustomer(InputField InputText) {
        if (InputText.text != SelectText) {
            if (InputText.text == string.Empty) {
                CPage.SetItems(new ArrayList(MainItems));
            }
            else {
                ArrayList NewItems = new ArrayList();
                for (int i = 0; i < MainItems.Count; i++) {
                    CustomerData m = (CustomerData)MainItems[i];
                    if (m.CustomerName.Contains(InputText.text) || m.CustomerPhone.Contains(InputText.text) || m.CustomerAddress.Contains(InputText.text)) {
                        NewItems.Add(m);
                    }
                }
                CPage.SetItems(NewItems);
            }
            SelectText = InputText.text;
        }
    }
    public void Sumbit() {
        // An empty CustomerID means no row was selected. The callback receives name, phone and
        // address in that order.
        if (CPage.CustomerID != string.Empty) {
            if (CallBack != null) {
                CallBack(new string[] { CPage.CustomerName, CPage.CustomerPhone, CPage.CustomerAddress });
            }
            Close();
        }
        else {
            UguiMessageBox.Show("提示", "请选择一个客户");
        }
    }
    /// <summary>
    /// 删除客户
    /// </summary>
    /// <param name="Id"></param>
    public void DeleteCustomer(string Id) {
        // Removes only the first entry with a matching id; an unknown id changes nothing.
        for (int i = 0; i < MainItems.Count; i++) {
            if (((CustomerData)MainItems[i]).Id == Id) {
                MainItems.RemoveAt(i);
                break;
            }
        }
    }
    /// <summary>
    /// 更新客户
    /// </summary>
    /// <param name="Id"></param>
    /// <param name="cName"></param>
    /// <param name="cPhone"></param>
    /// <param name="cAddress"></param>
    public void UpdateCustomer(string Id, string cName, string cPhone, string cAddress) {
        // Replaces only the first match with a fresh entry; an unknown id changes nothing.
        for (int i = 0; i < MainItems.Count; i++) {
            if (((CustomerData)MainItems[i]).Id == Id) {
                MainItems[i] = new CustomerData(Id, cName, cPhone, cAddress);
                break;
            }
        }
    }
}
