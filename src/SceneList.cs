using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Data;
using UnityEngine.Networking;
using System.IO;
using DG.Tweening;

public class SceneList : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{

    public RectTransform SList; //内容显示UI层
    public Text PageText; //提示当前页码与总页数
    int pageSum; //总页数
    public GameObject BackCollider; //返回按钮检测碰撞
    bool IsNextOrPro; //是否允许上一页或下一页
    ArrayList Items = new ArrayList();//当前分页中需要显示的内容
    int pageCount = 6; //每页显示内容的个数  行数*3
    int pageIndex = 1; //当前页的索引
    float oldx; float newx;

    [System.NonSerialized]
    public SceneListType Type;  //标识当前Scene列表的类型

    public Button NextBtn;
    public Button ProBtn;

    GameObject[] ObjcetList;

    GameObject DownLoadObject; 
    WWW LoadFile;

    void Awake()
    {
        int a = Mathf.FloorToInt((GlobeClass.GetScaleSceneHeight() - Mathf.Abs(SList.parent.GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(SList.parent.GetComponent<RectTransform>().offsetMin.y)) / 220);

        pageCount = a * 3;
        if (pageCount > SList.childCount)
        {
            pageCount = SList.childCount;
        }

        ObjcetList = new GameObject[pageCount];
        for (int i = pageCount; i < SList.childCount; i++)
        {
            Destroy(SList.GetChild(i).gameObject);
        }

        for (int i = 0; i < pageCount; i++)
        {
            ObjcetList[i] = SList.GetChild(i).gameObject;
        }

        float x = 3 * SList.GetComponent<GridLayoutGroup>().cellSize.x + 2 * SList.GetComponent<GridLayoutGroup>().spacing.x;
        float y = a * SList.GetComponent<GridLayoutGroup>().cellSize.y + (a - 1) * SList.GetComponent<GridLayoutGroup>().spacing.y;

        SList.sizeDelta = new Vector2(x, y);
        ClearList();

        NextBtn.gameObject.SetActive(false);
        ProBtn.gameObject.SetActive(false);
    }

    public void SetItems(ArrayList list)
    {
        IsNextOrPro = false;
        StopAllCoroutines();
        Items = list;
        pageSum = list.Count / pageCount;
        if ((list.Count % pageCount) > 0)
        {
            pageSum++;
        }
        CreatScene(1);
    }

    void CreatScene(int Index)
    {
        PageText.text = Index.ToString() + "/" + pageSum.ToString();
        pageIndex = Index;

        if (pageSum == 0)
        {
            NextBtn.gameObject.SetActive(false);
            ProBtn.gameObject.SetActive(false);
        }
        else
        {
            NextBtn.gameObject.SetActive(true);
            ProBtn.gameObject.SetActive(true);
            if (pageIndex == pageSum)
            {
                NextBtn.gameObject.SetActive(false);
            }
            if (pageIndex == 1)
            {
                ProBtn.gameObject.SetActive(false);
            }
        }

        ClearList();

        ArrayList temp = new ArrayList();
        for (int i = (Index - 1) * pageCount; i < (Index * pageCount); i++)
        {
            if (i < Items.Count)
            {
                temp.Add(Items[i]);
            }
            else
            {
                break;
            }
        }
        StartCoroutine(SetScene(temp));
    }

    IEnumerator SetScene(ArrayList templist)
    {
        yield return 0;
        WWW LoadTexture = null;
        int pindex = 0;
        for (int i = 0; i < templist.Count; i++)
        {
            SceneInformation temp = (SceneInformation)templist[i];
            LoadTexture = new WWW("file://" + temp.Scene_Image);
            yield return LoadTexture;
            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                if (File.Exists(GlobeClass.GetScene_Path() + "/" + temp.Scene_Path))
                {
                    ObjcetList[pindex].transform.FindChild("DownLoad").gameObject.SetActive(false);
                    ObjcetList[pindex].transform.FindChild("Delete").gameObject.SetActive(true);
                }
                else
                {
                    ObjcetList[pindex].transform.FindChild("DownLoad").gameObject.SetActive(true);
                    ObjcetList[pindex].transform.FindChild("Delete").gameObject.SetActive(false);
                }

                ObjcetList[pindex].transform.Find("SceneImage").GetComponent<RawImage>().texture = LoadTexture.texture;
                ObjcetList[pindex].name = temp.Scene_ID;
                ObjcetList[pindex].transform.FindChild("SceneTitle/SceneNumber").GetComponent<Text>().text = "编号：" + temp.Scene_Title;
                ObjcetList[pindex].SetActive(true);
                pindex++;
            }
            else
            {
                Debug.Log(LoadTexture.error);
                if (Type == SceneListType.DownLoad)
                {
                    ObjcetList[pindex].transform.FindChild("DownLoad").gameObject.SetActive(false);
                    ObjcetList[pindex].transform.FindChild("Delete").gameObject.SetActive(true);
                    ObjcetList[pindex].SetActive(true);

                    ObjcetList[pindex].name = temp.Scene_ID;
                    ObjcetList[pindex].transform.FindChild("SceneTitle/SceneNumber").GetComponent<Text>().text = "场景已过期，请删除";
                    ObjcetList[pindex].transform.Find("SceneImage").GetComponent<RawImage>().texture = null;
                    pindex++;
                }
            }
        }
        LoadTexture = null;
        IsNextOrPro = true;

        Resources.UnloadUnusedAssets();
    }

    //记录开始拖拽时的鼠标点
    public void OnBeginDrag(PointerEventData eventData)
    {
        oldx = eventData.position.x;
    }

    //拖拽接口
    public void OnDrag(PointerEventData eventData)
    {

    }

    //判断拖拽结束是要显示下一页还是上一页
    public void OnEndDrag(PointerEventData eventData)
    {
        if (IsNextOrPro == false)
            return;
        newx = eventData.position.x;
        if ((oldx - newx) < -20)
        {
            ProPage();               
        }
        else if ((oldx - newx) > 20)
        {
            NextPage();
        }
    }

    public void NextPage()
    {
        if (pageIndex + 1 <= pageSum)
        {
            IsNextOrPro = false;
            NextBtn.interactable = false;
            ProBtn.interactable = false;
            SList.transform.DOLocalMoveX(-900, 0.3f).OnComplete(delegate
            {
                CreatScene(pageIndex + 1);
                SList.transform.DOLocalMoveX(0, 0);
                NextBtn.interactable = true;
                ProBtn.interactable = true;
            });
        }
    }

    public void ProPage()
    {
        if (pageIndex - 1 >= 1)
        {
            IsNextOrPro = false;
            NextBtn.interactable = false;
            ProBtn.interactable = false;
            SList.transform.DOLocalMoveX(900, 0.3f).OnComplete(delegate
            {
                CreatScene(pageIndex - 1);
                SList.transform.DOLocalMoveX(0, 0);
                NextBtn.interactable = true;
                ProBtn.interactable = true;
            });
        }
    }

    public void DeleteScene(Button Btn)
    {
        UguiMessageBox.Show("提示", "您确定要删除该场景文件吗", UguiMessageButtonStyle.OkAndCanel, delegate (UguiMessageButton MessageButton)
        {
            if (MessageButton == UguiMessageButton.Ok)
            {
                string sceneid = Btn.transform.parent.name;
                for (int i = 0; i < Items.Count; i++)
                {
                    SceneInformation temp = (SceneInformation)Items[i];
                    if (temp.Scene_ID == sceneid)
                    {
                        File.Delete(GlobeClass.GetScene_Path() + "/" + temp.Scene_Path);
                        if (Type == SceneListType.DownLoad)
                        {
                            Items.RemoveAt(i);
                            pageSum = Items.Count / pageCount;
                            if ((Items.Count % pageCount) > 0)
                            {
                                pageSum++;
                            }
                            if ((float)Items.Count / (float)pageCount > 1)
                            {
                                if ((float)Items.Count / (float)pageCount > pageIndex - 1)
                                {
                                    CreatScene(pageIndex);
                                }
                                else
                                {
                                    CreatScene(pageIndex - 1);
                                }
                            }
                            else
                            {
                                CreatScene(1);
                            }
                        }
                        else
                        {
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
    ///点击Scene对象事件
    /// </summary>
    /// <param name="Btn"></param>
    public void ItemClick(Button Btn)
    {
        if (DownLoadObject == null)
        {
            BackCollider.SetActive(true);
            DataTable Table = DataHelper.SelectSceneBySceneId(Btn.name);
            if (Table.Rows.Count > 0)
            {
                string SceneURL = GlobeClass.GetScene_Path() + "/" + Table.Rows[0]["scene_path"].ToString();
                if (File.Exists(SceneURL))
                {
                    Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
                    texture.LoadImage(File.ReadAllBytes(SceneURL));
                    texture.Apply();

                    texture.name = Table.Rows[0]["scene_title"].ToString();
                    MainController.DefaultBackGroud = texture;
                    MainController.SceneId = Table.Rows[0]["id"].ToString();
                    SendMessageToServer.SendSceneMessage(MainController.SceneId);
                    PlanController.ReductionPlanPath = string.Empty;
                    Application.LoadLevel("DIY");
                }
                else
                {
                    StartCoroutine(DownLoadFileAndOpen(Btn.gameObject, Table));
                }
            }
        }
    }

    IEnumerator DownLoadFileAndOpen(GameObject obj, DataTable table)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            SceneInformation temp = (SceneInformation)Items[i];
            if (temp.Scene_ID == obj.name)
            {
                DownLoadObject = obj;
                DownLoadObject.transform.FindChild("DownLoadPanel").gameObject.SetActive(true);

                LoadFile = new WWW(temp.Scene_Url);
                yield return LoadFile;
                if (string.IsNullOrEmpty(LoadFile.error))
                {
                    File.WriteAllBytes(GlobeClass.GetScene_Path() + "/" + temp.Scene_Path, LoadFile.bytes);
                    DownLoadObject.transform.FindChild("Delete").gameObject.SetActive(true);
                    DownLoadObject.transform.FindChild("DownLoad").gameObject.SetActive(false);

                    Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
                    texture.LoadImage(LoadFile.bytes);
                    texture.Apply();

                    texture.name = table.Rows[0]["scene_title"].ToString();
                    MainController.DefaultBackGroud = texture;
                    MainController.SceneId = table.Rows[0]["id"].ToString();
                    PlanController.ReductionPlanPath = string.Empty;
                    SendMessageToServer.SendSceneMessage(MainController.SceneId);

                    Application.LoadLevel("DIY");
                }
                else
                {
                    BackCollider.SetActive(false);
                    UguiMessageBox.Show("提示", "下载失败，请重试！");
                }

                DownLoadObject.transform.FindChild("DownLoadPanel").gameObject.SetActive(false);
                DownLoadObject = null;
                break;
            }
        }
    }


    public void ItemChildClick(Button Btn)
    {
        switch (Btn.name)
        {
            case "DownLoad":
                if (DownLoadObject == null)
                {
                    BackCollider.SetActive(true);
                    StartCoroutine(DownLoadFile(Btn.transform.parent.gameObject));
                }
                break;
            case "Delete":
                DeleteScene(Btn);
                break;
        }
    }

    IEnumerator DownLoadFile(GameObject obj)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            SceneInformation temp = (SceneInformation)Items[i];
            if (temp.Scene_ID == obj.name)
            {
                DownLoadObject = obj;
                DownLoadObject.transform.FindChild("DownLoadPanel").gameObject.SetActive(true);

                LoadFile = new WWW(temp.Scene_Url);
                yield return LoadFile;
                if (string.IsNullOrEmpty(LoadFile.error))
                {
                    File.WriteAllBytes(GlobeClass.GetScene_Path() + "/" + temp.Scene_Path, LoadFile.bytes);
                    DownLoadObject.transform.FindChild("Delete").gameObject.SetActive(true);
                    DownLoadObject.transform.FindChild("DownLoad").gameObject.SetActive(false);
                }
                else
                {
                    UguiMessageBox.Show("提示", "下载失败，请重试！");
                }
                DownLoadObject.transform.FindChild("DownLoadPanel").gameObject.SetActive(false);
                DownLoadObject = null;
                break;
            }
        }
        BackCollider.SetActive(false);
    }

    void Update()
    {
        if (DownLoadObject != null)
        {
            DownLoadObject.transform.FindChild("DownLoadPanel/Slider/FillArea").GetComponent<Image>().fillAmount = 1 - LoadFile.progress;
        }
    }

    void ClearList()
    {
        for (int i = 0; i < ObjcetList.Length; i++)
        {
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
