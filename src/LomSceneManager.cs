using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scene stack. A scene is loaded by the name of its controller type
/// (typeof(MainSceneController).Name, "MainSceneController"). A full scene replaces every loaded
/// scene (LoadSceneMode.Single); a child scene is loaded over its caller (Additive), which stays
/// paused until the child is closed. Before a scene loads, the requests and transactions that
/// LomSceneWebRQDef registers for its type run one after another, and their bodies wait for it in
/// popWebResults. Breadcrumbs is the history, the current scene on top.
/// </summary>
[CLSCompliant(false)]
public class LomSceneManager
{
    /// <summary>
    /// The controller of the scene on top; set by each controller as it wakes.
    /// </summary>
    public static BaseSceneController currentController;

    public static UnityMainThreadDispatcher mainThreadDispatcher;

    /// <summary>
    /// Set before a restart that should log in again by itself; the splash clears it.
    /// </summary>
    public static bool isRestartPreparing = false;

    /// <summary>
    /// Whether the splash has opened the first screen of the game.
    /// </summary>
    public static bool isGameStarted = false;

    private static Stack<SceneBreadcrumb> breadcrumbs = new Stack<SceneBreadcrumb>();

    /// <summary>
    /// The controllers paused beneath the loaded child scenes, the nearest on top.
    /// </summary>
    private static Stack<BaseSceneController> pausedControllers = new Stack<BaseSceneController>();

    private static Dictionary<string, object> sceneParams = new Dictionary<string, object>();

    private static Dictionary<string, string> webResults = new Dictionary<string, string>();

    public static Stack<SceneBreadcrumb> Breadcrumbs
    {
        get { return breadcrumbs; }
    }

    /// <summary>
    /// Starts the history at the splash scene, the one loaded.
    /// </summary>
    public static void init()
    {
        breadcrumbs.Clear();
        pausedControllers.Clear();
        sceneParams = new Dictionary<string, object>();
        webResults = new Dictionary<string, string>();
        breadcrumbs.Push(new SceneBreadcrumb(typeof(SplashSceneController), false));
    }

    public static SceneBreadcrumb GetCurrentBreadcrumb()
    {
        return breadcrumbs.Peek();
    }

    public static BaseSceneController getCurrentController()
    {
        return currentController;
    }

    public static void pushScene(BaseSceneController controller, Type sceneType)
    {
        pushScene(controller, sceneType, new Dictionary<string, object>(), false);
    }

    public static void pushScene(BaseSceneController controller, Type sceneType, bool isChildScene)
    {
        pushScene(controller, sceneType, new Dictionary<string, object>(), isChildScene);
    }

    /// <summary>
    /// With params and no flag the scene is a child: every such call opens a dialog over its caller.
    /// </summary>
    public static void pushScene(BaseSceneController controller, Type sceneType, Dictionary<string, object> nextSceneParams)
    {
        pushScene(controller, sceneType, nextSceneParams, true);
    }

    /// <summary>
    /// The calling scene is paused at once, so it takes no more input (nor calls this again from
    /// its Update) while the entry requests run.
    /// </summary>
    public static void pushScene(BaseSceneController controller, Type sceneType, Dictionary<string, object> nextSceneParams, bool isChildScene)
    {
        controller.Pause();
        prepareScene(controller, sceneType, nextSceneParams, delegate {
            showScene(controller, sceneType, isChildScene);
        });
    }

    public static void replaceScene(BaseSceneController controller, Type sceneType, Dictionary<string, object> nextSceneParams)
    {
        replaceScene(controller, sceneType, nextSceneParams, false);
    }

    /// <summary>
    /// Takes the place of the scene on top in the history, so going back skips it. A child scene
    /// replacing a child scene keeps the paused scene beneath paused.
    /// </summary>
    public static void replaceScene(BaseSceneController controller, Type sceneType, Dictionary<string, object> nextSceneParams, bool isChildScene)
    {
        controller.Pause();
        prepareScene(controller, sceneType, nextSceneParams, delegate {
            if (breadcrumbs.Pop().IsChildScene && isChildScene)
            {
                SceneManager.UnloadSceneAsync(controller.gameObject.scene);
                loadScene(sceneType, true);
            }
            else
            {
                showScene(controller, sceneType, isChildScene);
            }
        });
    }

    /// <summary>
    /// Closes the scene on top. A child scene is unloaded and the scene beneath goes on where it
    /// was paused. A full scene gives way to the full scene before it, loaded again with its entry
    /// requests and the params of pushSceneParams; child scenes that were open over that one can't
    /// be rebuilt without their params, so their breadcrumbs are dropped.
    /// </summary>
    public static void sceneBack()
    {
        if (breadcrumbs.Pop().IsChildScene)
        {
            SceneManager.UnloadSceneAsync(currentController.gameObject.scene);
            currentController = pausedControllers.Pop();
            currentController.Resume();
        }
        else
        {
            while (breadcrumbs.Peek().IsChildScene)
            {
                breadcrumbs.Pop();
            }
            Type sceneType = breadcrumbs.Pop().SceneType;
            BaseSceneController controller = currentController;
            controller.Pause();
            prepareScene(controller, sceneType, sceneParams, delegate {
                showScene(controller, sceneType, false);
            });
        }
    }

    /// <summary>
    /// Params for the scene that starts next; the one going back to, for sceneBack.
    /// </summary>
    public static void pushSceneParams(Dictionary<string, object> nextSceneParams)
    {
        sceneParams = nextSceneParams;
    }

    /// <summary>
    /// The params of the scene now starting, once: later calls get an empty set.
    /// </summary>
    public static Dictionary<string, object> popSceneParams()
    {
        Dictionary<string, object> result = sceneParams;
        sceneParams = new Dictionary<string, object>();
        return result;
    }

    /// <summary>
    /// The raw bodies of the scene's entry requests, keyed by WebRQ.Key, once.
    /// </summary>
    public static Dictionary<string, string> popWebResults()
    {
        Dictionary<string, string> result = webResults;
        webResults = new Dictionary<string, string>();
        return result;
    }

    /// <summary>
    /// Back to the splash screen with a new history; a failed or expired session ends here.
    /// </summary>
    public static void restartGame()
    {
        isGameStarted = false;
        SceneManager.LoadScene(typeof(SplashSceneController).Name, LoadSceneMode.Single);
    }

    /// <summary>
    /// Runs the action in a coming frame on the engine's thread (SDK and socket callbacks come on
    /// other threads). The dispatcher is the one MusicManager makes, or else the one in the scene.
    /// </summary>
    public static void RunOnTheMainThread(Action action)
    {
        if (mainThreadDispatcher == null)
        {
            mainThreadDispatcher = UnityMainThreadDispatcher.Instance();
        }
        mainThreadDispatcher.Enqueue(action);
    }

    /// <summary>
    /// Keeps the params for the scene's popSceneParams, then runs its registered requests, whose
    /// ParamKeys read the same params ("id" for /arena/enter), and its transactions, in order.
    /// The scene shows after the last; a failed one alerts and restarts the game.
    /// </summary>
    private static void prepareScene(BaseSceneController controller, Type sceneType, Dictionary<string, object> nextSceneParams, Action showCallback)
    {
        sceneParams = nextSceneParams;
        Dictionary<string, string> results = new Dictionary<string, string>();
        webResults = results;
        Queue<WebTransaction> webQueue = new Queue<WebTransaction>();
        List<WebRQ> sceneRqs = LomSceneWebRQDef.GetSceneRqs(sceneType);
        if (sceneRqs != null)
        {
            foreach (WebRQ webRQ in sceneRqs)
            {
                string key = webRQ.Key;
                webQueue.Enqueue(new WebTransaction {
                    webRQ = webRQ,
                    rqParams = nextSceneParams,
                    callback = delegate (WebRS webRs) { results[key] = webRs.Text; }
                });
            }
        }
        List<WebTransaction> sceneWebTransactions = LomSceneWebRQDef.GetSceneWebTransactions(sceneType);
        if (sceneWebTransactions != null)
        {
            foreach (WebTransaction webTransaction in sceneWebTransactions)
            {
                webQueue.Enqueue(webTransaction);
            }
        }
        if (webQueue.Count > 0)
        {
            LomWebHandler.handleWebTransactionQueue(controller, webQueue, showCallback);
        }
        else
        {
            showCallback();
        }
    }

    /// <summary>
    /// A child scene loads over the (paused) calling scene, which waits for it to close; a full
    /// scene unloads all.
    /// </summary>
    private static void showScene(BaseSceneController controller, Type sceneType, bool isChildScene)
    {
        if (isChildScene)
        {
            pausedControllers.Push(controller);
        }
        else
        {
            pausedControllers.Clear();
        }
        loadScene(sceneType, isChildScene);
    }

    private static void loadScene(Type sceneType, bool isChildScene)
    {
        breadcrumbs.Push(new SceneBreadcrumb(sceneType, isChildScene));
        SceneManager.LoadScene(sceneType.Name, isChildScene ? LoadSceneMode.Additive : LoadSceneMode.Single);
    }
}
