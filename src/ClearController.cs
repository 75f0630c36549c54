/*
 * When disabled, destroys every child of the scene and light lists, detaches them and unloads
 * unused assets.
 */
using UnityEngine;

public class ClearController : MonoBehaviour
{
    public RectTransform SceneList;
    public RectTransform LightList;

    void OnDisable()
    {
        ClearList(SceneList);
        ClearList(LightList);
    }

    void ClearList(RectTransform List)
    {
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }
}
