/*
 * Finds a config item by ID by scanning the list in order and returning the first match, or
 * default(T) when none matches.
 */
using System.Collections.Generic;

namespace MainGame.Config
{
    public static class IConfigItemEx
    {
        public static T FindItem<T>(List<T> dataList, int id) where T : AlnoLor.IConfigItem
        {
            foreach (var item in dataList)
            {
                if (item.ID() == id)
                {
                    return item;
                }
            }
            return default(T);
        }
    }

}
