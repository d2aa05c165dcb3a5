namespace AlnoLor
{
    /// <summary>
    /// Settings shared by the framework's parts.
    /// </summary>
    public static class LTShare
    {
        /// <summary>
        /// Whether the game logic runs under ILRuntime; here it is compiled with the framework.
        /// </summary>
        public static bool useILR = false;
    }
}
