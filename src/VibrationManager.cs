using UnityEngine;

/// <summary>
/// Vibrates the device through the Android vibrator service, reached from the Unity activity the same
/// way ControllerManager.shareText reaches the platform.
/// </summary>
public class VibrationManager
{
    public static void Vibrate(long _milliseconds)
    {
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator");
        vibrator.Call("vibrate", _milliseconds);
    }
}
