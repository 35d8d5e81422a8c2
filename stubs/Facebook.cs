// Stand-in for the Facebook SDK (Facebook.Unity): FB.Init initializes and calls back; ActivateApp logs.
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Init here sets IsInitialized and calls onInitComplete at once, and it never calls
    /// onHideUnity, which the real SDK calls when its UI shows or hides.
    /// </summary>
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        internal static void ResetState() { IsInitialized = false; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { Debug.Log("[Facebook] ActivateApp"); }
    }
}
