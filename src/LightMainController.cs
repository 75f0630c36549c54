/*
 * Hosts a light editing session for one product image. Show places a LightMode prefab under
 * ModePanel, fits the texture onto its ProductImage and keeps a PNG copy as DefaultLightImage. The
 * add-light methods parent point or spot lights under that image through the LightModeBase on
 * EditMode, sharing intensity and range taken from the first light. Save packs the image, the plan
 * list and one plan built by CreatXml into a MySaveFiles, serializes it with PressData and hands
 * the bytes to Show's callback. Cancel then tears the session down.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine.Events;

public class LightMainController : MonoBehaviour
{
    /// <summary>
    /// 图片编辑界面
    /// </summary>
    public GameObject LightEditPanel;
    /// <summary>
    /// 模式展示界面
    /// </summary>
    public RectTransform ModePanel;
    /// <summary>
    /// 选择模式
    /// </summary>
    [NonSerialized]
    public GameObject EditMode;
    /// <summary>
    /// 图片规格记录Text
    /// </summary>
    public Text Size;
    /// <summary>
    /// 保存回调
    /// </summary>
    UnityAction<byte[]> CallBack;
    /// <summary>
    /// 方案列表
    /// </summary>
    public List<LightPlanInformation> ModeImagePlans;
    /// <summary>
    /// 创建时的默认展示图
    /// </summary>
    [NonSerialized]
    public byte[] DefaultLightImage;
    /// <summary>
    /// Set by the first instance to wake; LightModeBase.UpdateScale writes the Size label through
    /// it.
    /// </summary>
    public static LightMainController Init;
    public GameObject HelpGameObject;

    /// <summary>
    /// 同步图标显隐状态
    /// </summary>
    bool IsShowIcon =true;
    //默认系统环境光强
    float DefaultAmbientIntensity = 0.5f;
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }
    /// <summary>
    /// Ambient sky starts as a grey of 0.5 per channel; AmbientChange replaces it with a grey of
    /// the slider's value.
    /// </summary>
    void Start()
    {
        //初始化默认环境光颜色
        RenderSettings.ambientSkyColor = new Color(DefaultAmbientIntensity, DefaultAmbientIntensity, DefaultAmbientIntensity, 1);
    }
    /// <summary>
    /// 完成或者点击取消后列表表清空
    /// </summary>
    void Reset()
    {
        // Show calls this before building a session and then immediately assigns a fresh plan
        // list.
        DefaultLightImage = null;
        ModeImagePlans = null;
    }
    /// <summary>
    /// 生成
    /// </summary>
    /// <param name="Tex"></param>
    /// <param name="_callback"></param>
    public void Show(Texture2D Tex,UnityAction<byte[] > _callback)
    {
        CallBack= _callback;
        Reset ();
        GameObject go = Instantiate(Resources.Load("LightEdit/LightMode")) as GameObject;
        go.name = "LightMode";
        go.transform.SetParent(ModePanel);
        go.transform.localScale = new Vector3(1, 1, 1);
        go.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
        LightModeBase LMB = go.GetComponent<LightModeBase>();
        ModeImagePlans = new List<LightPlanInformation>();
        // Textures up to 1024 on both sides are used as they are, and larger ones are shrunk by
        // CreatSprite. Either way, the displayed size is half the original. For example, a
        // 2048x1536 texture shows at 1024x768, and its sprite texture is also 1024x768.
        if (Tex.width <= 1024 && Tex.height <= 1024)
        {
            LMB.ProductImage.sprite = Sprite.Create(Tex, new Rect(Vector2.zero, new Vector2(Tex.width, Tex.height)), new Vector2(0.5f, 0.5f));
            LMB.ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Tex.width / 2f, Tex.height / 2f);
        }
        else
        {
            LMB.ProductImage.sprite = CreatSprite(Tex, 1024, 1024);
            LMB.ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(Tex.width / 2f, Tex.height / 2f);
        }
        // This is the sprite's texture, so for a large original it is the shrunk copy.
        DefaultLightImage = LMB.ProductImage.sprite.texture.EncodeToPNG();
        // Only one LightMode is kept: the previous one is destroyed before EditMode points at the
        // new one.
        if (EditMode != null)
        {
            Destroy(EditMode);
        }
        Size.text = "Width:" + LMB.ProductImage.GetComponent<RectTransform>().sizeDelta.x.ToString("0")+
            "  |  Height:" + LMB.ProductImage.GetComponent<RectTransform>().sizeDelta.y.ToString("0")+
            "  |  Scale:" + LMB.ProductImage.transform.localScale.x.ToString();
        EditMode = go;
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// 点击空白退出选中框
    /// </summary>
    public void QuitSelectMode()
    {
        if (EditMode != null)
        {
            EditMode.GetComponent<LightModeBase>().Selected(false);
        }
    }
    /// <summary>
    /// 限制大图片的范围
    /// </summary>
    /// <param name="tex"></param>
    /// <param name="w"></param>
    /// <param name="h"></param>
    /// <returns></returns>
    public Sprite CreatSprite(Texture2D tex ,int w ,int h)
    {
        // The longer side becomes the limit, and the other side is scaled by the same ratio and
        // floored. For a 3000x1000 texture with w = h = 1024, TW = 1024 and TH = floor(1000 * 1024
        // / 3000) = 341.
        int TW;
        int TH;
        if (tex.width > tex.height)
        {
            TW = w;
            TH = Mathf.FloorToInt((float)tex.height * w / tex.width);
        }
        else if (tex.width < tex.height)
        {
            TH = h;
            TW = Mathf.FloorToInt((float)tex.width * h / tex.height);
        }
        else
        {
            TW = w;
            TH = h;
        }
        Texture2D Newtex = ImageTool.ZoomTextureByTexture(tex, TW, TH, false, false);
        Newtex.Apply();
        // Unlike the direct sprite in Show, this sprite's pivot is its bottom-left corner.
        return Sprite.Create(Newtex, new Rect(0, 0, TW, TH), new Vector2(0, 0));
    }
    /// <summary>
    /// 环境光强度
    /// </summary>
    public void AmbientChange( Slider AmbientSlider)
    {
        RenderSettings.ambientSkyColor = new Color(AmbientSlider.value, AmbientSlider.value, AmbientSlider.value, 1);
    }
    /// <summary>
    /// 光源图标显示隐藏
    /// </summary>
    /// <param name="Tog"></param>
    public void IconClick(Toggle Tog)
    {
        // Toggle on means icons hidden. IsShowIcon records the choice, so lights added later start
        // with their Icon child in the same state.
        if (Tog.isOn)
        {
            Tog.transform.Find("Label").GetComponent<Text>().text = "图标关";
            IsShowIcon = false;
            if (EditMode != null)
            {
                LightModeBase LB = EditMode.GetComponent<LightModeBase>();
                for (int i = 0; i < LB.Lights.Count; i++)
                {
                    LB.Lights[i].transform.Find("Icon").gameObject.SetActive(false);
                }
            }
        }
        else
        {
            IsShowIcon = true;
            Tog.transform.Find("Label").GetComponent<Text>().text = "图标开";
            if (EditMode != null)
            {
                LightModeBase LB = EditMode.GetComponent<LightModeBase>();
                for (int i = 0; i < LB.Lights.Count; i++)
                {
                    LB.Lights[i].transform.Find("Icon").gameObject.SetActive(true);
                }
            }
        }
    }
    public void Help()
    {
        HelpGameObject.SetActive(true);
    }
    public void CloseHelp()
    {
        HelpGameObject.SetActive(false);
    }
    /// <summary>
    /// 增加点光
    /// </summary>
    public void AddPointLight()
    {
        if (EditMode != null)
        {
            LightModeBase LB = EditMode.GetComponent<LightModeBase>();
            GameObject go = Instantiate(Resources.Load("LightEdit/Pointlight")) as GameObject;
            go.name = "pointlight";
            go.transform.SetParent(LB.ProductImage.transform, false);
            //如果图标显隐状态为不显示
            if (!IsShowIcon)
            {
                go.transform.Find("Icon").gameObject.SetActive(false);
            }
            // The first light in the list sets the shared Intensity and Range, and each later
            // light copies them. Point and spot lights share this pair, so whichever kind is added
            // first decides it.
            LB.Lights.Add(go.GetComponent<Light>());
            //如果列表为空
            if (LB.Lights.Count == 1)
            {
                LB.Intensity = go.GetComponent<Light>().intensity;
                LB.Range = go.GetComponent<Light>().range;
            }
            else
            {
                go.GetComponent<Light>().intensity = LB.Intensity;
                go.GetComponent<Light>().range = LB.Range;
                // A later point light is pushed back in local Z by ten times the shared range; for
                // example, range 5 gives z = -50.
                go.transform.localPosition = new Vector3(go.transform.localPosition.x,go.transform.localPosition.y,-LB.Range*10);
            }
        }
    }
    /// <summary>
    /// 增加聚光
    /// </summary>
    public void AddSpotLight()
    {
        if (EditMode != null)
        {
            LightModeBase LB = EditMode.GetComponent<LightModeBase>();
            GameObject go = Instantiate(Resources.Load("LightEdit/Spotlight")) as GameObject;
            go.name = "Spotlight";
            go.transform.SetParent(LB.ProductImage.transform, false);
            LB.Lights.Add(go.GetComponent<Light>());
            //如果图标显隐状态为不显示
            if (!IsShowIcon)
            {
                go.transform.Find("Icon").gameObject.SetActive(false);
            }
            //如果列表为空
            if (LB.Lights.Count == 1)
            {
                LB.Intensity = go.GetComponent<Light>().intensity;
                LB.Range = go.GetComponent<Light>().range;
                LB.Z = go.transform.localPosition.z;
            }
            else
            {
                go.GetComponent<Light>().intensity = LB.Intensity;
                go.GetComponent<Light>().range = LB.Range;
                // Later spot lights take the Z recorded by the first light, but only a spot light
                // records it. If a point light came first, Z keeps its value on LightModeBase,
                // whose initializer is -20.
                go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, LB.Z);
            }
        }
    }
    /// <summary>
    /// 原图展示
    /// </summary>
    public void ReductionEditMode()
    {
        if (EditMode != null)
        {
            // Returns the image to scale 1 and refreshes its handles and the Size label.
            EditMode.GetComponent<LightModeBase>().ChangeSize(1);
        }
    }
    /// <summary>
    /// 保存并返回到商城
    /// </summary>
    public void Save()
    {
        // Does nothing if Show was given no callback. The appended 默认方案 entry holds the current
        // lights as XML.
        if (CallBack != null)
        {
            // 记录图片和光照参数
            MySaveFiles saveFiles;
            saveFiles = new MySaveFiles();
            saveFiles.Image = DefaultLightImage;
            ModeImagePlans.Add(new LightPlanInformation("默认方案",CreatXml(),null));
            saveFiles.Plans = ModeImagePlans;
            Byte[] Buffer = PressData.Serialization(saveFiles);
            // The same bytes are also written to a file under GlobalClass.persistentDataPath.
            CallBack(Buffer);
            
            // 测试二进制数据文件
            File.WriteAllBytes (GlobalClass.persistentDataPath + "/ceshi.bluecs", Buffer);
            Cancel();
        }
    }
    /// <summary>
    /// 取消
    /// </summary>
    public void Cancel()
    {
        // Ends the session: the default image and plans are dropped and the edit panel is hidden.
        DefaultLightImage = null;
        Destroy(EditMode);
        ModeImagePlans.Clear();
        LightEditPanel.SetActive(false);
    }
    string CreatXml()
    {
        // Each light becomes one self-closing light element: local position and angles at three
        // decimals, plus spotangle for spot lights. These elements replace the word content in the
        // template, giving for example <note><light name='pointlight' ... range='10'/></note>. A
        // scene with no lights yields <note></note>.
        string StrXml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note>content</note>";
        string contentXml = string.Empty;
        LightModeBase LB = EditMode.GetComponent<LightModeBase>();
        for (int i = 0; i < LB.Lights.Count; i++)
        {
            contentXml += "<light name='" + LB.Lights[i].gameObject.name + "'"
                        + " position='" + LB.Lights[i].transform.localPosition.ToString("0.000") + "'"
                        + " rotation='" + LB.Lights[i].transform.localEulerAngles.ToString("0.000") +"'"
                        + " scale='" + LB.Lights[i].transform.localScale.ToString() +"'"
                        + " type='" + LB.Lights[i].type.ToString() + "'"
                        + " color='" + LB.Lights[i].color.ToString() + "'"
                        + " intensity='" + LB.Lights[i].intensity.ToString() + "'"
                        + " range='" + LB.Lights[i].range.ToString() + "'";
            if (LB.Lights[i].type == LightType.Spot)//聚光
            {
                contentXml += " spotangle='" + LB.Lights[i].spotAngle.ToString() + "'/>";
            }
            else
            {
                contentXml += "/>";
            }
        }
        return StrXml.Replace("content", contentXml);
    }
}
