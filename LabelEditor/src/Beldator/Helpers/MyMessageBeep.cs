using System.Runtime.InteropServices;

namespace Beldator.Helpers
{
    public static class MyMessageBeep
    {
        [DllImport("user32.dll", EntryPoint = "MessageBeep")]
        private static extern bool NativeMessageBeep(uint type);

        /// <summary>
        /// Plays the system sound of the given kind.
        /// </summary>
        public static void MessageBeep(BeepType type)
        {
            NativeMessageBeep((uint)type);
        }
    }
}
