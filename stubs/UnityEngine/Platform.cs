// Stand-in for Unity's SystemInfo (the device the game runs on) and the immediate-mode GUI
// (GUI.Button: nothing is drawn or clicked here, so it answers false).
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Device"; } }

        /// <summary>A per-machine id, stable across runs (Unity reports ANDROID_ID on Android).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                uint h = 2166136261;
                foreach (char c in System.Environment.MachineName) h = (h ^ c) * 16777619;
                return h.ToString("x8") + "0000stand";
            }
        }
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
    }
}
