using UnityEngine;

namespace AlnoLor
{
    /// <summary>
    /// 调试器管理：层级列表的选中项
    /// </summary>
    public class LTDebugerManager : MonoBehaviour
    {
        private LTDebugerListItem mSelectedItem; // 当前选中项

        /// <summary>
        /// Selects the clicked item and clears the one selected before; its items call it on a click.
        /// </summary>
        public void SelectItemFromInside(LTDebugerListItem item)
        {
            if (this.mSelectedItem != null && this.mSelectedItem != item)
            {
                this.mSelectedItem.SetSelect(false);
            }
            this.mSelectedItem = item;
            item.SetSelect(true);
        }
    }
}
