/*
 * Links one pack entry to the callbacks waiting on its bundle's creation.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AlnoLor.Res
{
	internal class LTAssetBundleCreateData
	{
	    public LTPackData packInfo;
        public List<Action<bool,Object>> callBackList;
	}
}
