/*
 * Holds one queued async load: lookup name, type and result callback.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace AlnoLor.Res
{
	internal class LTAssetAsyncRequest
	{
	    public string requireName;
        public string pType;
        public Action<bool, Object> callBack;
	}
}
