/*
 * Tile-quantity calculator with two panels: floor tiles cover room length × width, and wall tiles
 * cover the four walls minus door and window openings. Room sides must be in (0, 100] and tile
 * sides in (0, 1500]; tile sides are divided by 1000 to match the room units before the area ratio
 * is taken. The count is rounded up and, when a unit price is entered, multiplied into a total.
 * Switching panels clears the inputs of the panel being left, and the dropdown handlers fill the
 * tile size from a 'height*width' string.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class JSQController : MonoBehaviour
{
    #region 地砖

    public GameObject WallPanel;
    public GameObject FloorPanel;
    public InputField floorHeight;
    public InputField floorWidth;
    public InputField floorzhuanHeight;
    public InputField floorzhuanWidth;
    public InputField floorzhuanPrice;
    public Text floorComboxText;
    public Text floorSumText;
    public Text floorTotal;
    #endregion

    #region 墙砖
    public InputField houseLong;
    public InputField houseWidth;
    public InputField houseHeight;
    public InputField doorWidth;
    public InputField doorHeight;
    public InputField doorSum;
    public InputField windowWidth;
    public InputField windowHeight;
    public InputField windowSum;
    public InputField wallzhuanHeight;
    public InputField wallzhuanWidth;
    public InputField wallzhuanPrice;
    public Text wallSumText;
    public Text wallTotal;
    #endregion


    /// <summary>
    /// 0 while the wall panel is shown, 1 for the floor panel; set only in Type_ValueChange.
    /// </summary>
    public int type;
    public static JSQController UserJSQ;
    private void Awake()
    {
        // Each Awake overwrites the static, so it points at the most recently woken calculator.
        UserJSQ = this;
    }
    /// <summary>
    /// Shared handler for the panel toggles. The active toggle is made non-interactable so clicking
    /// it again cannot switch it off, and it is re-enabled when turned off by the other toggle.
    /// Names other than WallBtn and FloorBtn only change interactability.
    /// </summary>
    public void Type_ValueChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            switch (Tog.name)
            {
                case "WallBtn":
                    // Moving to the wall panel clears every floor field, so the floor panel opens
                    // empty next time.
                    FloorRigest();
                    WallPanel.SetActive(true);
                    FloorPanel.SetActive(false);
                    type = 0;
                    break;
                case "FloorBtn":
                    WallRigest();
                    WallPanel.SetActive(false);
                    FloorPanel.SetActive(true);
                    type = 1;
                    break;
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }

    #region 地砖

    public void FloorSumbit()
    {
        // The nested checks report the first missing field in this order: room length, room width,
        // tile length, tile width; the price is optional.
        if (floorHeight.text != string.Empty)
        {
            if (floorWidth.text != string.Empty)
            {
                if (floorzhuanHeight.text != string.Empty)
                {
                    if (floorzhuanWidth.text != string.Empty)
                    {
                        // float.Parse uses the current culture and throws on text that is not a
                        // number.
                        float Height = float.Parse(floorHeight.text);
                        float Width = float.Parse(floorWidth.text);
                        float tileHeight = float.Parse(floorzhuanHeight.text);
                        float tileWidth = float.Parse(floorzhuanWidth.text);
                        if (Height > 0 && Height <= 100 && Width > 0 && Width <= 100)
                        {
                            if (tileHeight > 0 && tileHeight <= 1500 && tileWidth > 0 && tileWidth <= 1500)
                            {
                                // Example: a 4 × 3 room with 600 × 600 tiles gives 12 / (0.6 ×
                                // 0.6) = 33.33…, which the next step rounds up to 34.
                                float result = (Height * Width) / ((tileHeight / 1000) * (tileWidth / 1000));
                                //向上取整
                                if ((result % 1) > 0)
                                {
                                    // Rounds up only when there is a fractional part; 500 × 500
                                    // tiles in the same room give 12 / 0.25 = 48 exactly, which
                                    // stays 48.
                                    result = Mathf.CeilToInt(result);
                                }
                                floorSumText.text = result.ToString("0");
                                if (floorzhuanPrice.text != string.Empty)
                                {
                                    float price = float.Parse(floorzhuanPrice.text);
                                    // The total uses the displayed whole count parsed back as a
                                    // long, so it prices the rounded count: 34 tiles at 25.5 give
                                    // 867.0.
                                    float Total = long.Parse(floorSumText.text) * price;
                                    floorTotal.text = Total.ToString("0.0");
                                }
                            }
                            else
                            {
                                UguiMessageBox.Show("提示", "砖的长和宽范围在0-1500之间", UguiMessageButtonStyle.Ok);
                            }
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "房间的长和宽范围在0-100之间", UguiMessageButtonStyle.Ok);
                        }
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "请输入地砖宽度", UguiMessageButtonStyle.Ok);
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "请输入地砖长度", UguiMessageButtonStyle.Ok);
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请输入房间宽度", UguiMessageButtonStyle.Ok);
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入房间长度", UguiMessageButtonStyle.Ok);
        }
    }

    /// <summary>
    /// Expects a 'height*width' string; an empty string is ignored, and text without '*' makes
    /// str[1] throw IndexOutOfRangeException.
    /// </summary>
    public void FloorCombox_Click(string size)
    {
        if (size != string.Empty)
        {
            string[] str = size.Split('*');
            floorzhuanHeight.text = str[0];
            floorzhuanWidth.text = str[1];
        }
    }
    /// <summary>
    /// Clears every floor input and result, including the dropdown caption text.
    /// </summary>
    public void FloorRigest()
    {
        floorWidth.text = string.Empty;
        floorHeight.text = string.Empty;
        floorzhuanHeight.text = string.Empty;
        floorzhuanWidth.text = string.Empty;
        floorzhuanPrice.text = string.Empty;
        floorComboxText.text = string.Empty;
        floorSumText.text = string.Empty;
        floorTotal.text = string.Empty;
    }
    #endregion

    #region 墙砖

    /// <summary>
    /// Same flow as FloorSumbit, with wall height as a third room side. Doors and windows are each
    /// subtracted only when all three of their fields (height, width, count) are filled; otherwise
    /// that opening counts as zero.
    /// </summary>
    public void WallSumbit()
    {
        if (houseLong.text != string.Empty)
        {
            if (houseWidth.text != string.Empty)
            {
                if (houseHeight.text != string.Empty)
                {
                    if (wallzhuanHeight.text != string.Empty)
                    {
                        if (wallzhuanWidth.text != string.Empty)
                        {
                            float Long = float.Parse(houseLong.text);
                            float Width = float.Parse(houseWidth.text);
                            float Height = float.Parse(houseHeight.text);
                            float tileHeight = float.Parse(wallzhuanHeight.text);
                            float tileWidth = float.Parse(wallzhuanWidth.text);
                            // Total area of door and window openings to take off the wall area.
                            float AreaSize = 0;
                            if (Long > 0 && Long <= 100 && Width > 0 && Width <= 100 && Height > 0 && Height <= 100)
                            {
                                if (tileHeight > 0 && tileHeight <= 1500 && tileWidth > 0 && tileWidth <= 1500)
                                {
                                    if (doorHeight.text != string.Empty && doorWidth.text != string.Empty && doorSum.text != string.Empty)
                                    {
                                        float DHeight = float.Parse(doorHeight.text);
                                        float DWidth = float.Parse(doorWidth.text);
                                        float DSum = float.Parse(doorSum.text);
                                        // Assigned rather than added because doors are the first
                                        // contribution; windows then add to it.
                                        AreaSize = DHeight * DWidth * DSum;
                                    }
                                    if (windowHeight.text != string.Empty && windowWidth.text != string.Empty && windowSum.text != string.Empty)
                                    {
                                        float WHeight = float.Parse(windowHeight.text);
                                        float WWidth = float.Parse(windowWidth.text);
                                        float WSum = float.Parse(windowSum.text);
                                        AreaSize += WHeight * WWidth * WSum;
                                    }

                                    // Perimeter times height. Example: a 4 × 3 room 2.8 high gives
                                    // 2 × 7 × 2.8 = 39.2. One 0.9 × 2 door and two 1.5 × 1.2
                                    // windows take off 1.8 + 3.6 = 5.4, leaving 33.8. With 300 ×
                                    // 600 tiles (0.18 each) that is 33.8 / 0.18 = 187.8, rounded
                                    // up to 188.
                                    float wallArea = (2 * (Long + Width)) * Height;
                                    // Openings equal to or larger than the wall area show a
                                    // message instead of producing a zero or negative count.
                                    if (AreaSize < wallArea)
                                    {
                                        float result = (wallArea - AreaSize) / ((tileHeight / 1000) * (tileWidth / 1000));
                                        //向上取整
                                        if ((result % 1) > 0)
                                        {
                                            result = Mathf.CeilToInt(result);
                                        }
                                        wallSumText.text = result.ToString("0");
                                        if (wallzhuanPrice.text != string.Empty)
                                        {
                                            float price = float.Parse(wallzhuanPrice.text);
                                            // As on the floor panel, the price multiplies the
                                            // rounded count read back from the display.
                                            float TotalSum = price * long.Parse(wallSumText.text);
                                            wallTotal.text = TotalSum.ToString("0.0");
                                        }
                                    }
                                    else
                                    {
                                        UguiMessageBox.Show("提示", "门窗的总面积大于墙砖总面积", UguiMessageButtonStyle.Ok);
                                    }
                                }
                                else
                                {
                                    UguiMessageBox.Show("提示", "砖的长和宽范围在0-1500之间", UguiMessageButtonStyle.Ok);
                                }
                            }
                            else
                            {
                                UguiMessageBox.Show("提示", "房间的长,宽,高,范围在0-100之间", UguiMessageButtonStyle.Ok);
                            }
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "请输入墙砖宽度", UguiMessageButtonStyle.Ok);
                        }
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "请输入墙砖长度", UguiMessageButtonStyle.Ok);
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "请输入墙面高度", UguiMessageButtonStyle.Ok);
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请输入房间宽度", UguiMessageButtonStyle.Ok);
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入房间长度", UguiMessageButtonStyle.Ok);
        }
    }

    /// <summary>
    /// Splits the dropdown's caption text on '*'; no empty check is made here, so the caption must
    /// hold a 'height*width' pair.
    /// </summary>
    public void WallCombox_Click(Dropdown DP)
    {
        string[] str = DP.captionText.text.Split('*');
        wallzhuanHeight.text = str[0];
        wallzhuanWidth.text = str[1];
    }
    /// <summary>
    /// Clears every wall input and result when moving to the floor panel.
    /// </summary>
    public void WallRigest()
    {
        houseLong.text = string.Empty;
        houseWidth.text = string.Empty;
        houseHeight.text = string.Empty;
        doorWidth.text = string.Empty;
        doorHeight.text = string.Empty;
        doorSum.text = string.Empty;
        windowWidth.text = string.Empty;
        windowHeight.text = string.Empty;
        windowSum.text = string.Empty;
        wallzhuanHeight.text = string.Empty;
        wallzhuanWidth.text = string.Empty;
        wallzhuanPrice.text = string.Empty;
        wallSumText.text = string.Empty;
        wallTotal.text = string.Empty;
    }
    #endregion
}
