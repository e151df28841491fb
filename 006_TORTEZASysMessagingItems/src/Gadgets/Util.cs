namespace PrinoVex.Gadgets
{
    /// <summary>
    /// The product's utilities shared by its parts.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The licence check: only a registered full licence makes this true, and no key exists
        /// for this build, so the demo's limits apply.
        /// </summary>
        public static bool IsFullVersion()
        {
            return false;
        }
    }
}
