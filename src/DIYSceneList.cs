using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine.UI;
using System.Data;
using UnityEngine.EventSystems;

public class DIYSceneList : MonoBehaviour ,IDragHandler,IBeginDragHandler,IEndDragHandler{

    public RectTransform SList;
    public Text PageText;

    private ArrayList Items = new ArrayList();				//全部資料
    private int pageSum;									//需要的頁數
    private int pageCount = 6;								//一頁固定數量
    private int pageIndex = 1;								//當前頁數
    private bool IsNextOrPro = false;

    private float oldx;
    private float newx;

    [System.NonSerialized]
    public SceneListType Type = SceneListType.AllScenen;

    public UnityEngine.UI.Button NextBtn;
    public UnityEngine.UI.Button ProBtn;

    private GameObject[] ObjcetList;

    private GameObject DownLoadObject;
    private WWW LoadFile;

    public GameObject BackCollider;

    void Awake() {
        int Rows = Mathf.FloorToInt((GlobeClass.GetScaleSceneHeight() - Mathf.Abs(SList.parent.GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(SList.parent.GetComponent<RectTransform>().offsetMin.y)) / 220);
        pageCount =3* Rows;

        if (pageCount > SList.childCount)
        {
            pageCount = SList.childCount;
        }

        ObjcetList = new GameObject[pageCount];
	
        for (int i = pageCount; i < SList.childCount; i++) {
            Destroy(SList.GetChild(i).gameObject);
        }

        for (int i = 0; i < pageCount; i++) {
            ObjcetList[i] = SList.GetChild(i).gameObject;
        }
        float SlistWid = 3 * SList.GetComponent<GridLayoutGroup>().cellSize.x + 2 * SList.GetComponent<GridLayoutGroup>().spacing.x;
        float SlistHei = Rows * SList.GetComponent<GridLayoutGroup>().cellSize.y + (Rows-1) * SList.GetComponent<GridLayoutGroup>().spacing.y;

        SList.sizeDelta = new Vector2(SlistWid, SlistHei);

        NextBtn.gameObject.SetActive(false);
        ProBtn.gameObject.SetActive(false);
    }

    public void SetItems(ArrayList list) {

        ClearList();

        IsNextOrPro = false;
        StopAllCoroutines();

        Items = list;

        pageSum = list.Count / pageCount;
        if (list.Count % pageCount > 0) {
            pageSum++;
        }
        CreatScene(1);
    }

    private void CreatScene(int Index) {
        PageText.text = Index + "/" + pageSum;
        pageIndex = Index;

        if (pageSum == 0) {
            NextBtn.gameObject.SetActive(false);
            ProBtn.gameObject.SetActive(false);
        }
        else {
            NextBtn.gameObject.SetActive(true);
            ProBtn.gameObject.SetActive(true);
            if (pageIndex == pageSum) {
                NextBtn.gameObject.SetActive(false);
            }
            if (pageIndex == 1) {
                ProBtn.gameObject.SetActive(false);
            }
        }
        ClearList();

        ArrayList UITempList = new ArrayList();
        for (int i = (Index - 1) * pageCount; i < Index * pageCount; i++) {
            if (i < Items.Count) {
                UITempList.Add(Items[i]);
            }
            else
            { break; }
        }
        StartCoroutine(SetScene(UITempList));
    }

    IEnumerator SetScene(ArrayList templist) {
        yield return 0;
        WWW LoadTexture = null;
        int pindex = 0;
        for (int i = 0; i < templist.Count; i++) {
            SceneInformation temp = (SceneInformation)templist[i];

            LoadTexture = new UnityEngine.WWW("file://" + temp.Scene_Image);
            yield return LoadTexture;
            if (string.IsNullOrEmpty(LoadTexture.error)) {
                if (File.Exists(GlobeClass.GetScene_Path() + "/" + temp.Scene_Path)) {
                    ObjcetList[pindex].transform.FindChild("DownLoad").gameObject.SetActive(false);
                    ObjcetList[pindex].transform.FindChild("Delete").gameObject.SetActive(true);
                }
                else {
                    ObjcetList[pindex].transform.FindChild("DownLoad").gameObject.SetActive(true);
                    ObjcetList[pindex].transform.FindChild("Delete").gameObject.SetActive(false);
                }
                ObjcetList[pindex].transform.Find("SceneImage").GetComponent<RawImage>().texture = LoadTexture.texture;
                ObjcetList[pindex].name = temp.Scene_ID;
                ObjcetList[pindex].transform.FindChild("SceneTitle/SceneNumber").GetComponent<Text>().text = "编号：" + temp.Scene_Title;
                ObjcetList[pindex].SetActive(true);
                pindex++;
            }
            else if(Type == SceneListType.DownLoad){
                ObjcetList[pindex].transform.FindChild("DownLoad").gameObject.SetActive(false);
                ObjcetList[pindex].transform.FindChild("Delete").gameObject.SetActive(true);
                ObjcetList[pindex].SetActive(true);
                ObjcetList[pindex].name = temp.Scene_ID;
                ObjcetList[pindex].transform.FindChild("SceneTitle/SceneNumber").GetComponent<Text>().text = "场景已过期，请删除";
                ObjcetList[pindex].transform.Find("SceneImage").GetComponent<RawImage>().texture = null;
                pindex++;
            }
        }
        LoadTexture = null;

        IsNextOrPro = true;
        Resources.UnloadUnusedAssets();
    }
    #region 操作ScrollRect
    public void OnBeginDrag(PointerEventData eventData) {
        oldx = eventData.position.x;
    }

    public void OnDrag(PointerEventData eventData) {

    }

    public void OnEndDrag(PointerEventData eventData) {

        if (IsNextOrPro) {
            newx = eventData.position.x;
            if (oldx - newx < -20f) {
                ProPage();
            }
            else if (oldx - newx > 20f) {
                NextPage();
            }
        }
    }
    #endregion

    #region 点击Next和Pro按钮悬着其他页数
    /// <summary>
    /// 点击下一页
    /// </summary>
    public void NextPage() {
        if (pageIndex + 1 <= pageSum) {
            IsNextOrPro = false;
            NextBtn.interactable = false;
            ProBtn.interactable = false;
            SList.transform.DOLocalMoveX(-900, 0.3f, true).OnComplete(() =>
            {
                CreatScene(pageIndex + 1);
                SList.transform.DOLocalMoveX(0, 0, true);
                NextBtn.interactable = true;
                ProBtn.interactable = true;
            });
        }
    }

    /// <summary>
    /// 点击上一页
    /// </summary>
    public void ProPage() {
        if (pageIndex - 1 >= 1) {
            IsNextOrPro = false;
            NextBtn.interactable = false;
            ProBtn.interactable = false;
            SList.transform.DOLocalMoveX(900, 0.3f, true).OnComplete(() =>
            {
                CreatScene(pageIndex - 1);
                SList.transform.DOLocalMoveX(0, 0, true);
                NextBtn.interactable = true;
                ProBtn.interactable = true;
            });
        }
    }
    #endregion

    /// <summary>
    /// 删除场景
    /// </summary>
    public void DeleteScene(UnityEngine.UI.Button Btn) {
        UguiMessageBox.Show("提示", "您确定要删除该场景文件吗", UguiMessageButtonStyle.OkAndCanel,
        (MessageButton) =>
        {
            if (MessageButton == UguiMessageButton.Ok) {
                string ID = Btn.transform.parent.name;
                for (int i = 0; i < Items.Count; i++) {
                    SceneInformation t = (SceneInformation)Items[i];
                    if (t.Scene_ID == ID) {
                        File.Delete(GlobeClass.GetScene_Path() + "/" + t.Scene_Path);
                        if (Type == SceneListType.DownLoad) {
                            Items.RemoveAt(i);
                            pageSum = Items.Count / pageCount;
                            if (Items.Count % pageCount > 0) {
                                pageSum++;
                            }
                            if ((float)Items.Count / (float)pageCount > 1) {
                                if ((float)Items.Count / (float)pageCount > pageIndex - 1) {
                                    CreatScene(pageIndex);
                                }
                                else {
                                    CreatScene(pageIndex - 1);
                                }
                            }
                            else {
                                CreatScene(1);
                            }
                        }
                        else {
                            Btn.transform.parent.FindChild("Delete").gameObject.SetActive(false);
                            Btn.transform.parent.FindChild("DownLoad").gameObject.SetActive(true);
                            Btn.gameObject.SetActive(false);
                        }
                        break;
                    }
                }
            }
        });
    }

    /// <summary>
    /// 打开场景
    /// </summary>
    public void ItemClick(UnityEngine.UI.Button Btn) {
        if (DownLoadObject == null) {
            BackCollider.SetActive(true);
            DataTable dt = DataHelper.SelectSceneBySceneId(Btn.name);
            if (dt.Rows.Count > 0) {
                string path = GlobeClass.GetScene_Path() + "/" + dt.Rows[0]["scene_path"].ToString();
                if (File.Exists(path)) {
                    Texture2D SceneTemp = new Texture2D(1, 1, TextureFormat.RGB24, false);
                    SceneTemp.LoadImage(File.ReadAllBytes(path));
                    SceneTemp.Apply();
                    SceneTemp.name = dt.Rows[0]["scene_title"].ToString();
                    MainController.SceneId = dt.Rows[0]["id"].ToString();
                    MainController.Init.BackGroud.texture = SceneTemp;
                    MainController.Init.BackGroud.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);

                    LishiController.Init.AddOldScene(dt.Rows[0]["id"].ToString());
                    SendMessageToServer.SendSceneMessage(MainController.SceneId);
                    BackCollider.SetActive(false);
                    Resources.UnloadUnusedAssets();
                }
                else {
                    StartCoroutine(DownLoadFileAndOpen(Btn.gameObject, dt));
                }
            }
        }
    }

    IEnumerator DownLoadFileAndOpen(GameObject obj, DataTable table) {
        for (int i = 0; i < Items.Count; i++) {
            SceneInformation temp = (SceneInformation)Items[i];
            if (temp.Scene_ID == obj.name) {
                DownLoadObject = obj;
                DownLoadObject.transform.FindChild("DownLoadPanel").gameObject.SetActive(true);

                LoadFile = new WWW(temp.Scene_Url);
                yield return LoadFile;
                if (string.IsNullOrEmpty(LoadFile.error)) {
                    File.WriteAllBytes(GlobeClass.GetScene_Path() + "/" + temp.Scene_Path, LoadFile.bytes);
                    DownLoadObject.transform.FindChild("Delete").gameObject.SetActive(true);
                    DownLoadObject.transform.FindChild("DownLoad").gameObject.SetActive(false);
                    Texture2D SceneTemp = new Texture2D(1, 1, TextureFormat.RGB24, false);
                    SceneTemp.LoadImage(LoadFile.bytes);
                    SceneTemp.Apply();
                    SceneTemp.name = table.Rows[0]["scene_title"].ToString();
                    MainController.SceneId = table.Rows[0]["id"].ToString();
                    MainController.Init.BackGroud.texture = SceneTemp;
                    MainController.Init.BackGroud.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
                    LishiController.Init.AddOldScene(table.Rows[0]["id"].ToString());
                    SendMessageToServer.SendSceneMessage(MainController.SceneId);
                    Resources.UnloadUnusedAssets();
                }
                else {
                    UguiMessageBox.Show("提示", "下载失败，请重试！");
                }
                DownLoadObject.transform.FindChild("DownLoadPanel").gameObject.SetActive(false);
                DownLoadObject = null;
                break;
            }
        }
        BackCollider.SetActive(false);
    }

    /// <summary>
    /// 下载或删除
    /// </summary>
    public void ItemChildClick(UnityEngine.UI.Button Btn) {
        switch (Btn.name) {
            case "DownLoad":
                if (DownLoadObject == null) {
                    BackCollider.SetActive(true);
                    StartCoroutine(DownLoadFile(Btn));
                }
                break;
            case "Delete":
                DeleteScene(Btn);
                break;
        }
    }

    /// <summary>
    /// 下载场景
    /// </summary>
    IEnumerator DownLoadFile(UnityEngine.UI.Button Btn) {
        for (int i = 0; i < Items.Count; i++) {
            SceneInformation temp = (SceneInformation)Items[i];
            if (temp.Scene_ID == Btn.transform.parent.name) {
                DownLoadObject = Btn.transform.parent.gameObject;
                DownLoadObject.transform.FindChild("DownLoadPanel").gameObject.SetActive(true);
                LoadFile = new WWW(temp.Scene_Url);
                yield return LoadFile;
                if (string.IsNullOrEmpty(LoadFile.error)) {
                    File.WriteAllBytes(GlobeClass.GetScene_Path() + "/" + temp.Scene_Path, LoadFile.bytes);
                    DownLoadObject.transform.FindChild("Delete").gameObject.SetActive(true);
                    DownLoadObject.transform.FindChild("DownLoad").gameObject.SetActive(false);
                }
                else {
                    UguiMessageBox.Show("提示", "下载失败，请重试！");
                }
                DownLoadObject.transform.FindChild("DownLoadPanel").gameObject.SetActive(false);
                DownLoadObject = null;
                break;
            }
        }
        BackCollider.SetActive(false);
    }

    void Update() {
        if (DownLoadObject != null) {
            DownLoadObject.transform.FindChild("DownLoadPanel/Slider/FillArea").GetComponent<Image>().fillAmount = 1 - LoadFile.progress;
        }
    }

    void ClearList() {
        for (int i = 0; i < ObjcetList.Length; i++) {
            ObjcetList[i].SetActive(false);
            ObjcetList[i].name = "object";
            ObjcetList[i].transform.FindChild("SceneTitle/SceneNumber").GetComponent<Text>().text = string.Empty;
            ObjcetList[i].transform.FindChild("DownLoad").gameObject.SetActive(false);
            ObjcetList[i].transform.FindChild("Delete").gameObject.SetActive(false);
            ObjcetList[i].transform.FindChild("SceneImage").GetComponent<RawImage>().texture = null;
        }
        Resources.UnloadUnusedAssets();
    }
}
