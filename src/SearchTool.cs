/*
 * Extends List<T> to return the first element whose ToString() equals Id, or default(T) when
 * nothing matches or the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
public static class SearchTool
{
    /// <summary>
    /// 类型转换+通用数据查询
    /// </summary>
    public static T SearchData<T>(this List<T> target, string Id)
    {
        for (int i = 0; i < target.Count; i++)
        {
            if (target[i].ToString() == Id)
            {
                return target[i];
            }
        }

        return default(T);
    }
}
