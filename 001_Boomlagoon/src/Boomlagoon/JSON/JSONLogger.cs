namespace Boomlagoon.JSON
{
    /// <summary>
    /// Both methods discard their message, so calling them has no effect.
    /// </summary>
    internal static class JSONLogger
    {
        private static bool Logging = false;
        /// <param name="str">The message to log.</param>
        public static void Log(string str)
        {
        }
        /// <param name="str">The error message to log.</param>
        public static void Error(string str)
        {
        }
    }
}
