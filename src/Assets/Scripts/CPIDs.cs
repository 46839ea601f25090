namespace Assets.Scripts
{
    /// <summary>
    /// The content provider (store) this build is made for.
    /// </summary>
    public static class CPIDs
    {
        /// <summary>
        /// Whether this build is for the Opera store, where in-app purchase and rating are off.
        /// This build is not: it is the Android build.
        /// </summary>
        public static bool IsForOperaStore
        {
            get { return false; }
        }
    }
}
