namespace AlnoLor.UI
{
    /// <summary>
    /// States are listed in load, show, hide order, ending with DESTORYING.
    /// </summary>
    public enum EUIState
    {
        NONE,//啥也没干
        LOADING,//正在下载界面prefab
        LOADED,//界面prefab下载完成
        SHOWING,//正在进入显示状态
        SHOWED,//界面在显示
        HIDING,//正在进入隐藏状态
        HIDED,//界面已经隐藏
        DESTORYING,//正在进入销毁
    }
}
