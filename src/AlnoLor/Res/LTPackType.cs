/*
 * Holds asset-type strings as lowercase file extensions without the leading dot.
 */
namespace AlnoLor.Res
{
    public static class LTPackType
    {
        /// <summary>
        /// Scene files in Unity carry the .unity extension, which is why SCENE maps to it.
        /// </summary>
        public const string SCENE = "unity";
        public const string PREFAB = "prefab";
        public const string JPG = "jpg";
        public const string PNG = "png";
        public const string OBJ = "obj";
        public const string MAT = "mat";
        public const string TTF = "ttf";
        public const string ANIM = "anim";
        public const string MP3 = "mp3";
        /// <summary>
        /// Animator Controller assets are saved with the .controller extension.
        /// </summary>
        public const string CONTROLLER = "controller";
        public const string SHADER = "shader";
        public const string PSD = "psd";
        public const string TGA = "tga";
        public const string FBX = "fbx";
        public const string TXT = "txt";
        public const string ASSET = "asset";
        public const string AB = "ab";
    }
}
