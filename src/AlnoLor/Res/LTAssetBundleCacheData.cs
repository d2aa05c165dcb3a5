/*
 * Counts the users of a loaded bundle and reports when it may be unloaded. The count must be below
 * one, and more than KEEP_TIME seconds of real time must have passed since the count was last set
 * positive.
 */
using UnityEngine;

namespace AlnoLor.Res
{
	internal class LTAssetBundleCacheData
	{
	    public const float KEEP_TIME = 0.5f;
        float lastUpdateTime;

        int mUseNum;
	    public string abPath;
	    public AssetBundle ab;

        public LTAssetBundleCacheData(AssetBundle pAB, string abPath, int initNum = 0)
        {
            this.lastUpdateTime = Time.realtimeSinceStartup;
            useNum = initNum;
            this.ab = pAB;
            this.abPath = abPath;
        }

        public int useNum
        {
            get
            {
                return mUseNum;
            }
            // Only positive values refresh the timestamp, so dropping to zero starts the wait. For
            // example, set to 0 at t=10.0, CanDestory turns true after t=10.5.
            set
            {
                mUseNum = value;
                if (mUseNum > 0)
                {
                    lastUpdateTime = Time.realtimeSinceStartup;
                }
            }
        }

        public bool CanDestory
        {
            get
            {
                if (useNum < 1 && Time.realtimeSinceStartup - lastUpdateTime > KEEP_TIME)
                {
                    return true;
                }
                return false;
            }
        }
	}
}
