namespace AlnoLor.FixedMath
{
    /// <summary>
    /// A rectangle at the 10000 scale: its corner x, y and its width and height.
    /// </summary>
    public struct IntRect
    {
        public int x;
        public int y;
        public int width;
        public int height;
    }
}
