/*
 * Collects errors and exceptions logged at runtime into crashLog.txt and uploads them later.
 * GetInstance creates one persistent GameObject carrying this component and, on each call,
 * replaces the controller used for web requests. Once Start has subscribed HandleLog, each Error
 * or Exception log is appended with its stack trace, and on Android the app is then asked to quit.
 * A later report call sends the file's text with device details as JSON and deletes the file, or
 * calls back with null when there is no file.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System;

[CLSCompliant(false)]
public class CrashReportHelper : MonoBehaviour
{

    /// <summary>
    /// Config key of the upload address (LomConfigFactory); unset, reports go to the report server.
    /// </summary>
    public static readonly string REPORT_URL_KEY = "crashReportUrl";

    private string outpath;

    private BaseSceneController controller;

    private CrashReportHelper()
    {
    }

    /// <summary>
    /// Uses double-checked locking around creation. The controller is overwritten on every call, so
    /// report uses the one passed most recently.
    /// </summary>
    public static CrashReportHelper GetInstance(BaseSceneController controller)
    {
        if (instance == null)//先检查实例是否存在，如果不存在进入临界区
        {
            lock (_lock)//保证同一时间只有一个线程访问
            {
                if (instance == null)//双重检查
                {
                    GameObject singletonGameObject = new GameObject("_LogManager_");
                    instance = singletonGameObject.AddComponent<CrashReportHelper>();
                    // Keeps the logger alive across scene loads so HandleLog stays subscribed.
                    DontDestroyOnLoad(singletonGameObject);
                }
            }
        }
        instance.controller = controller;
        return instance;
    }


    public void report(WebResultCallback callback)
    {
        // The path is rebuilt here so report works even before Start has run.
        outpath = Application.persistentDataPath + "/crashLog.txt";
        if (File.Exists(outpath))
        {
            StreamReader sr = new StreamReader(outpath, System.Text.Encoding.UTF8);
            try
            {
                string log = sr.ReadToEnd();
                WebRQ webRQ = new WebRQ();
                // The request carries the whole file text as the exception, plus device model,
                // name, OS and memory; 4096 MB is sent as "4096M".
                webRQ.Url = LomConfigFactory.Instance.getValue(REPORT_URL_KEY, "http://reports.example:8080/report/crash");
                webRQ.UseAbsoluteUrl = true;
                webRQ.Method = WebRQ.HttpMethod.Post;
                Dictionary<string, object> rqParams = new Dictionary<string, object>();
                var request = new CrashReportVo()
                {
                    exception = log,
                    deviceModel = SystemInfo.deviceModel,
                    deviceName = SystemInfo.deviceName,
                    operatingSystem = SystemInfo.operatingSystem,
                    operatingSystemFamily = SystemInfo.operatingSystemFamily.ToString(),
                    systemMemorySize = SystemInfo.systemMemorySize + "M"
                };
                string json = JsonConvert.SerializeObject(request);
                // The serialized JSON is sent as a single parameter under WebRQ.DEFAULT_KEY.
                rqParams.Add(WebRQ.DEFAULT_KEY, json);
                WebTransaction webTransaction = new WebTransaction();
                webTransaction.webRQ = webRQ;
                webTransaction.rqParams = rqParams;
                webTransaction.callback = callback;
                LomWebHandler.handleWebTransaction(controller, webTransaction);
            }
            catch (Exception e)
            {
                Debug.LogError(e.StackTrace);
            }
            finally
            {
                sr.Close();
            }
            // 清理
            File.Delete(outpath);
        }
        else
        {
            // No log file means nothing to send, so the callback gets null at once.
            callback(null);
        }
    }

    void Start()
    {
        outpath = Application.persistentDataPath + "/crashLog.txt";
        Application.logMessageReceived += HandleLog;
    }

    /// <summary>
    /// Warnings and plain logs are ignored. The file is opened in append mode, so entries
    /// accumulate until report deletes it.
    /// </summary>
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error)
        {
            using (StreamWriter writer = new StreamWriter(outpath, true, System.Text.Encoding.UTF8))
            {
                writer.WriteLine(logString);
                writer.WriteLine(stackTrace);
                writer.Close();
                if (Application.platform == RuntimePlatform.Android)
                {
                    // On Android, a logged error or exception quits the app right after its entry
                    // is written.
                    Application.Quit();
                }
            }
        }
    }

    private static CrashReportHelper instance;

    private static object _lock = new object();
}
