/*
 * Contract for list entries: selection, expansion, view refresh and exposing child transforms.
 */
using System.Collections.Generic;

namespace AlnoLor
{
    public interface ILTListItem
    {
        void SetSelect(bool isSelect);

        void SetExpand(bool isExpand);

        void UpdateView();

        List<UnityEngine.Transform> GetChildList();
    }
}
