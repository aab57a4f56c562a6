using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Game Center sign-in through Social, kept on one object named GameCenterManager. On an iPhone,
/// once signed in, the native plugin is asked for the player's identity signature; it answers
/// through UnitySendMessage to OnIdentityVerified. appleGameCenterData then holds it until the
/// splash binds it to the account, and is null while there is nothing to bind.
/// </summary>
[CLSCompliant(false)]
public class GameCenterManager : MonoBehaviour
{
    public AppleGameCenterData appleGameCenterData;

    private static GameCenterManager instance;

    public static GameCenterManager GetInstance()
    {
        if (instance == null)
        {
            GameObject singletonGameObject = new GameObject("GameCenterManager");
            DontDestroyOnLoad(singletonGameObject);
            instance = singletonGameObject.AddComponent<GameCenterManager>();
        }
        return instance;
    }

    public void Authenticate()
    {
        Social.localUser.Authenticate(success =>
        {
            Debug.Log("Game Center sign-in: " + success);
            if (success && Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _GenerateIdentityVerificationSignature(gameObject.name, "OnIdentityVerified");
            }
        });
    }

    /// <summary>
    /// Called by the native plugin with {"puk": ..., "data": ..., "sig": ...}.
    /// </summary>
    public void OnIdentityVerified(string json)
    {
        appleGameCenterData = JsonConvert.DeserializeObject<AppleGameCenterData>(json);
    }

    [DllImport("__Internal")]
    private static extern void _GenerateIdentityVerificationSignature(string objectName, string methodName);
}
