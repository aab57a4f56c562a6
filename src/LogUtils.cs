using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Method tracing on the Unity log; the compiler fills in the calling method and its file.
/// </summary>
public class LogUtils
{
    public static void TraceEnterMethod([CallerMemberName] string method = "", [CallerFilePath] string file = "")
    {
        Debug.Log("Enter " + Path.GetFileNameWithoutExtension(file) + "." + method);
    }

    public static void TraceExitMethod([CallerMemberName] string method = "", [CallerFilePath] string file = "")
    {
        Debug.Log("Exit " + Path.GetFileNameWithoutExtension(file) + "." + method);
    }
}
