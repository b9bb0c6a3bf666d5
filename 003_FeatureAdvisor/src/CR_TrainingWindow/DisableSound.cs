using System.Runtime.InteropServices;

namespace CR_TrainingWindow
{
    public class DisableSound
    {
        private const int SetFeatureOnProcess = 0x00000002;
        
        private const int DisableNavigationSound = 0x00000015;
        
        [DllImport("urlmon.dll")]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        static extern int CoInternetSetFeatureEnabled(
            int FeatureEntry,
            [MarshalAs(UnmanagedType.U4)] int dwFlags,
            bool fEnable);

        /// <summary>
        /// Turns off the embedded browser's navigation sound for the whole process. The returned
        /// code is ignored.
        /// </summary>
        public static void DisableSounds()
        {
            CoInternetSetFeatureEnabled(DisableNavigationSound, SetFeatureOnProcess, true);
        }
    }

}
