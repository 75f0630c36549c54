/*
 * On start, picks a logo file name by Type inside the brand folder that GlobalClass returns, and
 * loads that file into LogoImage if it exists. If the file is missing, the image keeps the sprite
 * it already has.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class LoadLogo : MonoBehaviour
{
    public Image LogoImage;
    public enum LogoType
    {
        Main,
        DIY,
        MainMenu
    }
    public LogoType Type = LogoType.Main;
    void Start()
    {
        string FilePath = GlobalClass.GetBrand_FilePath();
        switch (Type)
        {
            case LogoType.Main:
                FilePath = FilePath + "/MainLogo.png";
                break;
            case LogoType.DIY:
                FilePath = FilePath + "/DIYLogo.png";
                break;
            case LogoType.MainMenu:
                FilePath = FilePath + "/MenuLogo.png";
                break;
        }
        if (File.Exists(FilePath))
        {

            LogoImage.sprite = ImageTool.LoadSpritByPath(FilePath, true);
        }

    }
}
