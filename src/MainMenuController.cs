using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MainMenuController : MonoBehaviour
{

    public UnityEngine.RectTransform SelectBackGroud;

    float AminSpeed = 0.25f;

    public void Menu_Click(Button Btn)
    {
        float SelectBackGroud_x = SelectBackGroud.anchoredPosition.x;
        float Btn_x = Btn.GetComponent<RectTransform>().anchoredPosition.x;
        float SelectBackGroud_y = SelectBackGroud.anchoredPosition.y;
        float offset = 25;
        if (SelectBackGroud_x > Btn_x)
        {
            offset = -offset;
        }
        try
        {
            SelectBackGroud.DOAnchorPos(new Vector2(Btn_x + offset, SelectBackGroud_y), AminSpeed).OnComplete(delegate
            {
                SelectBackGroud.DOAnchorPos(new Vector2(Btn_x, SelectBackGroud_y), AminSpeed - 0.1f).OnComplete(delegate
                {
                    Application.LoadLevel(Btn.name);
                });
            });
        }
        catch (UnityEngine.UnityException e)
        {
            UguiMessageBox.Show("提示", e.Message, UguiMessageButtonStyle.Ok);
        }
    }
}
