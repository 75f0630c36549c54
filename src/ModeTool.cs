using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 模型处理类
/// </summary>
public class ModeTool : MonoBehaviour
{

    public enum ModeType { bluec, bluecs, png }
    /// <summary>  
    /// 创建模型
    /// </summary>
    /// <param name="GOName">模型名称</param>
    /// <param name="FilePath">模型路径</param>
    /// <param name="localpostion">相对位置</param>
    /// <param name="scale">大小</param>
    /// <param name="ParentTransform">父物体</param>
    /// <param name="PlanIndex">模型图片索引</param>
    /// <returns></returns>
    public static GameObject CreatModeObject(string GOName, string FilePath, Vector3 localpositon, Vector3 scale, Transform ParentTransform, int PlanIndex = 0)
    {
        FileInfo info = new FileInfo(FilePath);
        GameObject SuccessPngGameobject = Instantiate(Resources.Load("LightMode")) as GameObject;
        SuccessPngGameobject.name = GOName;
        SuccessPngGameobject.transform.SetParent(ParentTransform, false);
        SuccessPngGameobject.transform.localPosition = localpositon;
        SuccessPngGameobject.GetComponent<ModeBase>().ProductImage.transform.localScale = scale;

        Texture2D NowTexturePng2d = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        byte[] f = null;


        //导入bluec文件
        if (info.Extension.ToLower() == ".bluec")
        {
            try
            {
                MySaveFile ick = PressData.DescSerialization<MySaveFile>(File.ReadAllBytes(FilePath));
                f = ick.Image;
                NowTexturePng2d.LoadImage(ick.Image, true);
                List<LightPlanInformation> listlpi = new List<LightPlanInformation>();
                listlpi.Add(new LightPlanInformation("默认方案", ick.Xml, null));
                SuccessPngGameobject.GetComponent<ModeBase>().ModePlans = listlpi;
            }
            catch (Exception)
            {
                Destroy(SuccessPngGameobject);
                UguiMessageBox.Show("提示", "文件不可用");
                return null;
            }
        }
        //导入bluecs文件
        else if (info.Extension.ToLower() == ".bluecs")
        {
            try
            {
                MySaveFiles ikc = PressData.DescSerialization<MySaveFiles>(File.ReadAllBytes(FilePath));
                f = ikc.Image;

                if (ikc.Plans.Count > 0)
                {
                    if (ikc.Plans[PlanIndex].PlanImage.Length > 0)
                    {
                        NowTexturePng2d.LoadImage(ikc.Plans[PlanIndex].PlanImage, true);
                    }
                    else
                    {
                        NowTexturePng2d.LoadImage(ikc.Image, true);
                    }
                    SuccessPngGameobject.GetComponent<ModeBase>().ModePlans = ikc.Plans;
                }
                else
                {
                    Destroy(SuccessPngGameobject);
                    return null;
                }
            }
            catch (Exception)
            {
                Destroy(SuccessPngGameobject);
                UguiMessageBox.Show("提示", "文件不可用");
                return null;
            }
        }
        //png
        else if (info.Extension.ToLower() == ".png")
        {
            f = File.ReadAllBytes(FilePath);
            NowTexturePng2d.LoadImage(f, true);
        }


        SuccessPngGameobject.GetComponent<ModeBase>().DefaultImage = f;
        SuccessPngGameobject.GetComponent<ModeBase>().PlanIndex = PlanIndex;
        SuccessPngGameobject.GetComponent<ModeBase>().ProductImage.sprite = ImageTool.CreatSprite(NowTexturePng2d);
        SuccessPngGameobject.GetComponent<ModeBase>().ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(NowTexturePng2d.width / 2f, NowTexturePng2d.height / 2f);


        return SuccessPngGameobject;

    }
    /// <summary>
    /// 重载
    /// </summary>
    /// <param name="bytes">图片byte</param>
    /// <param name="type">blueC/s/png</param>
    /// <param name="GOName">GO名称</param>
    /// <param name="positon">位置方向</param>
    /// <param name="scale">缩放比例</param>
    /// <param name="ParentTransform">父物体</param>
    /// <param name="PlanIndex">方案索引</param>
    /// <returns></returns>
    public static GameObject CreatModeObject(byte[] bytes, ModeType type, string GOName, Vector3 positon, Vector3 scale, Transform ParentTransform, int PlanIndex = 0)
    {

        GameObject SuccessPngGameobject = Instantiate(Resources.Load("LightMode")) as GameObject;
        SuccessPngGameobject.name = GOName;
        SuccessPngGameobject.transform.SetParent(ParentTransform, false);
        SuccessPngGameobject.transform.localPosition = positon;
        SuccessPngGameobject.GetComponent<ModeBase>().ProductImage.transform.localScale = scale;

        Texture2D NowTexturePng2d = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        byte[] f = null;


        //导入bluec文件
        if (type == ModeType.bluec)
        {
            try
            {
                MySaveFile ick = PressData.DescSerialization<MySaveFile>(bytes);
                f = ick.Image;
                NowTexturePng2d.LoadImage(ick.Image, true);
                List<LightPlanInformation> listlpi = new List<LightPlanInformation>();
                listlpi.Add(new LightPlanInformation("默认方案", ick.Xml, null));
                SuccessPngGameobject.GetComponent<ModeBase>().ModePlans = listlpi;
            }
            catch (Exception)
            {
                Destroy(SuccessPngGameobject);
                UguiMessageBox.Show("提示", "文件不可用");
                return null;
            }
        }
        //导入bluecs文件
        else if (type == ModeType.bluecs)
        {
            try
            {
                MySaveFiles ikc = PressData.DescSerialization<MySaveFiles>(bytes);
                f = ikc.Image;

                if (ikc.Plans.Count > 0)
                {
                    if (ikc.Plans[PlanIndex].PlanImage.Length > 0)
                    {
                        NowTexturePng2d.LoadImage(ikc.Plans[PlanIndex].PlanImage, true);
                    }
                    else
                    {
                        NowTexturePng2d.LoadImage(ikc.Image, true);
                    }
                    SuccessPngGameobject.GetComponent<ModeBase>().ModePlans = ikc.Plans;
                }
                else
                {
                    Destroy(SuccessPngGameobject);
                    return null;
                }
            }
            catch (Exception)
            {
                Destroy(SuccessPngGameobject);
                UguiMessageBox.Show("提示", "文件不可用");
                return null;
            }
        }
        //png
        else if (type == ModeType.png)
        {
            f = bytes;
            NowTexturePng2d.LoadImage(f, true);
        }


        SuccessPngGameobject.GetComponent<ModeBase>().DefaultImage = f;
        SuccessPngGameobject.GetComponent<ModeBase>().PlanIndex = PlanIndex;
        SuccessPngGameobject.GetComponent<ModeBase>().ProductImage.sprite = ImageTool.CreatSprite(NowTexturePng2d);
        SuccessPngGameobject.GetComponent<ModeBase>().ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(NowTexturePng2d.width / 2f, NowTexturePng2d.height / 2f);


        return SuccessPngGameobject;
    }
}
