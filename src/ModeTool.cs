/*
 * Builds a placed product object either from a file on disk or from bytes with a stated type. Both
 * CreatModeObject overloads instantiate the LightMode prefab and parent and position it. They then
 * decode a single-plan .bluec save, a multi-plan .bluecs save or a plain PNG, and fill in the
 * ModeBase fields that its Start reads afterwards to set the scale, build lights and place
 * handles. A failed decode destroys the new object, shows a message box and returns null, so
 * callers must handle a null result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 模型处理类
/// </summary>
public class ModeTool : MonoBehaviour
{

    /// <summary>
    /// Picks the decoding branch in the byte overload, matching the .bluec, .bluecs and .png
    /// extensions that the path overload checks.
    /// </summary>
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
        GameObject modeObject = Instantiate(Resources.Load("LightMode")) as GameObject;
        modeObject.name = GOName;
        // Passing false keeps the prefab's local layout under the new parent, so the localPosition
        // set next is relative to that parent.
        modeObject.transform.SetParent(ParentTransform, false);
        modeObject.transform.localPosition = localpositon;
        // ModeBase.Start turns this into Scale by reading only localScale.x, and the first
        // UpdateScale then applies that x value to all three axes.
        modeObject.GetComponent<ModeBase>().ProductImage.transform.localScale = scale;

        // A 1x1 placeholder: LoadImage resizes it to the decoded image, and passing true marks it
        // non-readable after upload. If no branch matches, it stays 1x1.
        Texture2D NowTexturePng2d = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        byte[] imageBytes = null;


        //导入bluec文件
        if (info.Extension.ToLower() == ".bluec")
        {
            try
            {
                // A .bluec save holds one image and one light XML. The XML is wrapped into a
                // single default plan, and the save's image also becomes DefaultImage, the picture
                // shown when the lights are off.
                MySaveFile saveFile = PressData.DescSerialization<MySaveFile>(File.ReadAllBytes(FilePath));
                imageBytes = saveFile.Image;
                NowTexturePng2d.LoadImage(saveFile.Image, true);
                List<LightPlanInformation> plans = new List<LightPlanInformation>();
                plans.Add(new LightPlanInformation("默认方案", saveFile.Xml, null));
                modeObject.GetComponent<ModeBase>().ModePlans = plans;
            }
            catch (Exception)
            {
                // Any failure while reading or deserializing removes the half-built object and
                // tells the user. Destroy takes effect at the end of the frame, but the caller
                // already gets null.
                Destroy(modeObject);
                UguiMessageBox.Show("提示", "文件不可用");
                return null;
            }
        }
        //导入bluecs文件
        else if (info.Extension.ToLower() == ".bluecs")
        {
            try
            {
                MySaveFiles saveFiles = PressData.DescSerialization<MySaveFiles>(File.ReadAllBytes(FilePath));
                imageBytes = saveFiles.Image;

                if (saveFiles.Plans.Count > 0)
                {
                    // Uses the requested plan's picture when it is non-empty, and the save's base
                    // image otherwise. A PlanIndex beyond the plan list throws here, which the
                    // catch below handles.
                    if (saveFiles.Plans[PlanIndex].PlanImage.Length > 0)
                    {
                        NowTexturePng2d.LoadImage(saveFiles.Plans[PlanIndex].PlanImage, true);
                    }
                    else
                    {
                        NowTexturePng2d.LoadImage(saveFiles.Image, true);
                    }
                    modeObject.GetComponent<ModeBase>().ModePlans = saveFiles.Plans;
                }
                else
                {
                    // A save with no plans is rejected without a message.
                    Destroy(modeObject);
                    return null;
                }
            }
            catch (Exception)
            {
                Destroy(modeObject);
                UguiMessageBox.Show("提示", "文件不可用");
                return null;
            }
        }
        //png
        else if (info.Extension.ToLower() == ".png")
        {
            // A PNG becomes its own default image, and no plans are assigned here.
            imageBytes = File.ReadAllBytes(FilePath);
            NowTexturePng2d.LoadImage(imageBytes, true);
        }


        // These fields are set before ModeBase.Start runs, so Start sees the plans and PlanIndex
        // when it builds the lights.
        modeObject.GetComponent<ModeBase>().DefaultImage = imageBytes;
        modeObject.GetComponent<ModeBase>().PlanIndex = PlanIndex;
        modeObject.GetComponent<ModeBase>().ProductImage.sprite = ImageTool.CreatSprite(NowTexturePng2d);
        // The displayed size is half the texture's pixel size; for example, an 800x600 image gets
        // a 400x300 rect. The handles are placed from this size multiplied by Scale.
        modeObject.GetComponent<ModeBase>().ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(NowTexturePng2d.width / 2f, NowTexturePng2d.height / 2f);


        return modeObject;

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

        // Follows the same steps as the path overload, except that the caller states the format
        // and the bytes are used as given instead of being read from a file.
        GameObject modeObject = Instantiate(Resources.Load("LightMode")) as GameObject;
        modeObject.name = GOName;
        modeObject.transform.SetParent(ParentTransform, false);
        modeObject.transform.localPosition = positon;
        modeObject.GetComponent<ModeBase>().ProductImage.transform.localScale = scale;

        Texture2D NowTexturePng2d = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        byte[] imageBytes = null;


        //导入bluec文件
        if (type == ModeType.bluec)
        {
            try
            {
                MySaveFile saveFile = PressData.DescSerialization<MySaveFile>(bytes);
                imageBytes = saveFile.Image;
                NowTexturePng2d.LoadImage(saveFile.Image, true);
                List<LightPlanInformation> plans = new List<LightPlanInformation>();
                plans.Add(new LightPlanInformation("默认方案", saveFile.Xml, null));
                modeObject.GetComponent<ModeBase>().ModePlans = plans;
            }
            catch (Exception)
            {
                Destroy(modeObject);
                UguiMessageBox.Show("提示", "文件不可用");
                return null;
            }
        }
        //导入bluecs文件
        else if (type == ModeType.bluecs)
        {
            try
            {
                MySaveFiles saveFiles = PressData.DescSerialization<MySaveFiles>(bytes);
                imageBytes = saveFiles.Image;

                if (saveFiles.Plans.Count > 0)
                {
                    if (saveFiles.Plans[PlanIndex].PlanImage.Length > 0)
                    {
                        NowTexturePng2d.LoadImage(saveFiles.Plans[PlanIndex].PlanImage, true);
                    }
                    else
                    {
                        NowTexturePng2d.LoadImage(saveFiles.Image, true);
                    }
                    modeObject.GetComponent<ModeBase>().ModePlans = saveFiles.Plans;
                }
                else
                {
                    Destroy(modeObject);
                    return null;
                }
            }
            catch (Exception)
            {
                Destroy(modeObject);
                UguiMessageBox.Show("提示", "文件不可用");
                return null;
            }
        }
        //png
        else if (type == ModeType.png)
        {
            // For a PNG, the given array itself becomes DefaultImage.
            imageBytes = bytes;
            NowTexturePng2d.LoadImage(imageBytes, true);
        }


        modeObject.GetComponent<ModeBase>().DefaultImage = imageBytes;
        modeObject.GetComponent<ModeBase>().PlanIndex = PlanIndex;
        modeObject.GetComponent<ModeBase>().ProductImage.sprite = ImageTool.CreatSprite(NowTexturePng2d);
        modeObject.GetComponent<ModeBase>().ProductImage.GetComponent<RectTransform>().sizeDelta = new Vector2(NowTexturePng2d.width / 2f, NowTexturePng2d.height / 2f);


        return modeObject;
    }
}
