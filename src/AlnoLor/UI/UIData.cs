/*
 * Plain per-UI state. UIManager passes rootObj, sortOrder and isUseOver to UIRoot, where isUseOver
 * selects the top canvas.
 */
using UnityEngine;

namespace AlnoLor.UI
{
    public class UIData
    {
        public GameObject rootObj;  //可操作的gameobject
        public string uiName;   //元素名,预制体名
        public string pkgName;
        public bool isLoaded;    //是否加载
        public int sortOrder;   //排序
        public bool isUseOver;  //位置
        public bool isShow; //是否显示
    }

}
