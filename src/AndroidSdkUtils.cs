/*
 * Calls static methods of a Java SDK class through raw JNI, looking up the class and method by
 * name and signature on every call and packing arguments with CreateJNIArgArray. Callbacks are
 * passed as AndroidCommonCallback proxies, so Java can later run C# code to restart the game, quit
 * or report a login.
 */
using System;
using UnityEngine;

public class AndroidSdkUtils
{
	public static void init ()
	{

		IntPtr j_class = AndroidJNI.FindClass ("com/velrivio/sdk/SdkLib");

		// This signature means one CommonCallback argument and a void return; it must match the
		// Java declaration.
		IntPtr method = AndroidJNI.GetStaticMethodID (j_class, "unityInit", "(Lcom/velrivio/sdk/CommonCallback;)V");

		object[] args = new object[1];
		// The string Java passes is ignored; the restart flag is set before restartGame runs.
		AndroidCommonCallback callback = new AndroidCommonCallback (delegate(string data) {
			LomSceneManager.isRestartPreparing = true;
			LomSceneManager.restartGame ();
		});
		args [0] = callback;

		jvalue[] jargs = AndroidJNIHelper.CreateJNIArgArray (args);
		AndroidJNI.CallStaticVoidMethod (j_class, method, jargs);
	}

	public static void buy (string data)
	{
		IntPtr j_class = AndroidJNI.FindClass ("com/velrivio/sdk/SdkLib");
		IntPtr method = AndroidJNI.GetStaticMethodID (j_class, "buy", "(Ljava/lang/String;)V");
		
		object[] args = new object[1];
		args [0] = data;
		
		jvalue[] jargs = AndroidJNIHelper.CreateJNIArgArray (args);
		AndroidJNI.CallStaticVoidMethod (j_class, method, jargs);
	}
	
	public static void exit ()
	{
		// Wrapped in a delegate so it can run either at once or after the dialog below; its
		// callback passes Application.Quit to RunOnTheMainThread rather than calling it directly.
		Action androidSdkExit = (Action)delegate {
			IntPtr j_class = AndroidJNI.FindClass ("com/velrivio/sdk/SdkLib");
			IntPtr method = AndroidJNI.GetStaticMethodID (j_class, "exit", "(Lcom/velrivio/sdk/CommonCallback;)V");
			
			object[] args = new object[1];
			AndroidCommonCallback callback = new AndroidCommonCallback (delegate(string data) {
				LomSceneManager.RunOnTheMainThread(Application.Quit);
			});
			args [0] = callback;
			
			jvalue[] jargs = AndroidJNIHelper.CreateJNIArgArray (args);
			AndroidJNI.CallStaticVoidMethod (j_class, method, jargs);
		};
		
		// These two login types skip the in-game confirmation; any other type calls the SDK exit
		// only when the player confirms.
		if (GameUserSession.Instance.sessionUser.loginType == LoginType.UC
		   || GameUserSession.Instance.sessionUser.loginType == LoginType.Xiaomi) {
			androidSdkExit ();
		} else {
			BaseSceneController currentController = LomSceneManager.getCurrentController ();
			LomConfirm.Show (currentController, "退出游戏", "确定要退出游戏吗？", delegate(bool confirmed) { 
				if (confirmed) {
					androidSdkExit ();
				}
			}, true);
		}

		
	}

	public static void login (Action<string> loginCallback)
	{
		IntPtr j_class = AndroidJNI.FindClass ("com/velrivio/sdk/SdkLib");
		IntPtr method = AndroidJNI.GetStaticMethodID (j_class, "login", "(Lcom/velrivio/sdk/CommonCallback;)V");
		
		object[] args = new object[1];
		AndroidCommonCallback callback = new AndroidCommonCallback (loginCallback);
		args [0] = callback;
		
		jvalue[] jargs = AndroidJNIHelper.CreateJNIArgArray (args);
		AndroidJNI.CallStaticVoidMethod (j_class, method, jargs);
	}

	public static void postLogin ()
	{
		
		IntPtr j_class = AndroidJNI.FindClass ("com/velrivio/sdk/SdkLib");
		IntPtr method = AndroidJNI.GetStaticMethodID (j_class, "postLogin", "(Ljava/lang/String;)V");
		
		// The session fields, environment name and guild are serialized into one JSON string, the
		// only argument of Java postLogin.
		SessionUser sessionUser = GameUserSession.Instance.sessionUser;
		User user = new User ();
		user.id = sessionUser.id;
		user.apiId = sessionUser.apiId;
		user.name = sessionUser.name;
		user.zone = LomWebHandler.lomEnv.name;
		user.salary = sessionUser.salary;
		user.guild = GameUserSession.Instance.guild;
		object[] args = new object[1];
		args [0] = Newtonsoft.Json.JsonConvert.SerializeObject (user);
		
		jvalue[] jargs = AndroidJNIHelper.CreateJNIArgArray (args);
		AndroidJNI.CallStaticVoidMethod (j_class, method, jargs);
	}
}
