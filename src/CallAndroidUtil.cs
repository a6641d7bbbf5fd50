using UnityEngine;

// Calls a method of the game's Android activity (the Android side holds the ads).
public class CallAndroidUtil
{
    private static CallAndroidUtil instance;

    public static CallAndroidUtil GetInstance
    {
        get
        {
            if (instance == null)
            {
                instance = new CallAndroidUtil();
            }
            return instance;
        }
    }

    public void CallAndroid(string methodName)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call(methodName);
    }
}
