/*
 * Tracks bundles in flight. A create request fans out to one entry per asset; an asset request
 * holds its waiting callbacks.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AlnoLor.Res
{
	internal class LTAssetBundRequest
	{
	    public LTPackData packInfo;
        public AssetBundle abRef;
        public bool isScene;
        public List<Action<bool,Object>> callBackList;//此包是被触发的
        /// <summary>
        /// Stays null for scene bundles, which finish without an asset load.
        /// </summary>
        public AssetBundleRequest abRequest; 
	}

    internal class LTAssetBundCreateRequest
    {
        public List<LTAssetBundleCreateData> callBackList;
        public AssetBundleCreateRequest abCreateRequest;
    }
}
