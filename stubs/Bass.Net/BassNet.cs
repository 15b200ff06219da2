// Stand-in for the BASS audio library (Un4seen.Bass), which no registry serves here: it makes no sound.
using System;

namespace Un4seen.Bass
{
    /// <summary>
    /// Registration of Bass.Net. The stand-in has nothing to unlock: it takes the registration and ignores it.
    /// </summary>
    public static class BassNet
    {
        public static void Registration(string email, string registrationKey)
        {
        }
    }

    /// <summary>
    /// Helpers of Bass.Net.
    /// </summary>
    public static class Utils
    {
        /// <summary>Whether the process runs as 64-bit process.</summary>
        public static bool Is64Bit => Environment.Is64BitProcess;
    }
}
