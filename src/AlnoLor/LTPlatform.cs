using UnityEngine;

namespace AlnoLor
{
    /// <summary>
    /// The game's bridge to the device: its store page and its share sheet.
    /// </summary>
    public class LTPlatform
    {
        public static readonly LTPlatform instance = new LTPlatform();

        public readonly LTPlatformUtils utils = new LTPlatformUtils();
    }

    public class LTPlatformUtils
    {
        private const string MARKET_URL = "market://details?id=YOUR_PACKAGE_NAME";

        public void GoToMarket()
        {
            Application.OpenURL(MARKET_URL);
        }

        public void Share(string url)
        {
            Application.OpenURL(url);
        }
    }
}
