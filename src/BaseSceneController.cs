/*
 * Base MonoBehaviour for scene controllers. On Awake it registers itself as the scene manager's
 * current controller, and its pause and resume methods switch the scene's interactive UI
 * components off and on. It watches the app going to the background, reconnects chat on return,
 * and forces a restart after a long absence. It also runs a once-per-second timer for registered
 * handlers. Additions and clears of that handler list are only queued and are applied at the start
 * of OnTimerUpdate. OnTimerUpdate is protected and is not a Unity message, so a subclass must call
 * it for any handler to run.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using UnityEngine;
using UnityEngine.SceneManagement;
using WebSocketSharp;
using UnityEngine.Networking;
using UnityEngine.UI;
using RSG;

[CLSCompliant(false)]
public class BaseSceneController : MonoBehaviour
{
    /// <summary>
    /// The centre values are half the camera size: 1136 / 2 = 568 and 640 / 2 = 320.
    /// </summary>
    protected static readonly float cameraWidth  = 1136;
    protected static readonly float cameraHeight = 640;
    protected static readonly float cameraCenterX = 568;
    protected static readonly float cameraCenterY = 320;

    /// <summary>
    /// New handlers wait in the second list until the next OnTimerUpdate. This means a handler can
    /// register another one from inside OnUpdate without changing the list being iterated, which
    /// would throw in foreach.
    /// </summary>
    protected List<TimerHandler> updateHandlers = new List<TimerHandler>();
    protected List<TimerHandler> tobeAddedUpdateHandlers = new List<TimerHandler>();

    private DateTime pauseTime;
    private bool isGamePaused = false;

    private static readonly int TIME_OUT_MINUTES = 30;

    public ConcurrentDictionary<String, UnityEngine.Texture2D> textures = new ConcurrentDictionary<string, Texture2D>();

    // Lets controllers write this.UiUtils.X(...) as well as UiUtils.X(...) (UiUtilsExtensions).
    protected readonly UiUtils UiUtils = new UiUtils();

    /// <summary>
    /// Whole seconds since UTC midnight at the last tick; 0 means no tick has happened yet.
    /// </summary>
    int timeInSecond = 0;
    
    /// <summary>
    /// Subclasses that override Awake should call base, or the scene manager keeps pointing at the
    /// previous controller.
    /// </summary>
    public virtual void Awake()
    {
        LomSceneManager.currentController = this;
    }
    
    public virtual void Pause()
    {
        this.enabled = false;
        pauseUiElements(true, true);
    }

    public virtual void PauseExceptAnimator()
    {
        this.enabled = false;
        pauseUiElements(true, false);
    }

    public virtual void Resume()
    {
        this.enabled = true;
        pauseUiElements(false, true);
    }

    public virtual void ResumeExceptAnimator()
    {
        this.enabled = true;
        pauseUiElements(false, false);
    }

    /// <summary>
    /// Walks every object in this controller's scene. Buttons are only touched when interactable,
    /// so a button that is already non-interactable is never disabled or re-enabled here.
    /// </summary>
    private void pauseUiElements(bool paused, bool includeAnimator)
    {
        LogUtils.TraceEnterMethod();
        Scene scene = this.gameObject.scene;
        List<GameObject> allObjs = new List<GameObject>();
        foreach (GameObject rootGameObj in scene.GetRootGameObjects())
        {
            GetAllChilds(allObjs, rootGameObj);
            allObjs.Add(rootGameObj);
        }
        foreach (GameObject currObj in allObjs)
        {
            var scrollRect = currObj.GetComponent<ScrollRect>();
            if (scrollRect != null)
            {
                scrollRect.enabled = !paused;
            }
            var btn = currObj.GetComponent<Button>();
            if (btn != null && btn.interactable)
            {
                btn.enabled = !paused;
            }
            var input = currObj.GetComponent<InputField>();
            if (input != null)
            {
                input.enabled = !paused;
            }

            var toggle = currObj.GetComponent<Toggle>();
            if (toggle != null)
            {
                toggle.enabled = !paused;
            }

            var modifier = currObj.GetComponent<ModifyableBehaviou>();
            if (modifier != null)
            {
                modifier.IsPaused = paused;
            }
            
            if(includeAnimator)
            {
                var anim = currObj.GetComponent<Animator>();
                if(anim != null)
                {
                    anim.enabled = !paused;
                }
            }
        }
        LogUtils.TraceExitMethod();
    }

    /// <summary>
    /// Appends every descendant depth-first, each child's own subtree before the child itself.
    /// </summary>
    private void GetAllChilds(List<GameObject> childsOfGameobject, GameObject transformForSearch)
    {
        foreach (Transform transformChild in transformForSearch.transform)
        {
            GetAllChilds(childsOfGameobject, transformChild.gameObject);
            childsOfGameobject.Add(transformChild.gameObject);
        }
    }

    public virtual void SceneBackButtonClick()
    {
        SceneBack();
    }

    public virtual void SceneBack()
    {
        LomSceneManager.sceneBack();
    }

    /// <summary>
    /// On return the check runs only once per pause and is skipped while a restart is pending. For
    /// example, a pause of 31 minutes gives TotalMinutes 31 &gt; 30 and expires the session.
    /// </summary>
    public virtual void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            pauseTime = DateTime.UtcNow;
            isGamePaused = true;
        }
        else if(isGamePaused && !LomSceneManager.isRestartPreparing)
        {
            isGamePaused = false;
            ChatRoomEngine.checkAndReconnect();
            TimeSpan pauseSpan = DateTime.UtcNow - pauseTime;
            if (pauseSpan.TotalMinutes > TIME_OUT_MINUTES)
            {
                SessionExpired();
            }
        }
    }
    
    public void SessionExpired()
    {
        // The flag is set before the alert so that later resumes skip the timeout check and do not
        // raise a second alert.
        LomSceneManager.isRestartPreparing = true;
        LomAlert.Show(this, "会话已过期，请重新登录!", () =>
        {
            LomSceneManager.restartGame();
        }, true);
    }

    public void Confirm(string title, string msg, Action<bool> callback)
    {
        LomConfirm.Show(this, title, msg, callback, false);
    }

    public void Alert(string msg)
    {
        Alert(msg, null);
    }

    public void Alert(string msg, Action callback)
    {
        LomAlert.Show(this, msg, callback);
    }

    /// <summary>
    /// Reports the seconds elapsed since the last tick. For example, a last tick of 100 and a
    /// current time of 103 give callback(3). The first call, or a gap of one second, gives
    /// callback(1). After midnight the difference turns negative and also falls back to 1. Within
    /// the same second nothing is called.
    /// </summary>
    protected void TimerInSecond(Action<int> callback)
    {
        int currentInSecond = (int)DateTime.UtcNow.TimeOfDay.TotalSeconds;
        if (timeInSecond != currentInSecond)
        {
            int periodSecond = currentInSecond - timeInSecond;
            if (timeInSecond != 0 && periodSecond > 1)
            {
                callback(periodSecond);
            }
            else
            {
                callback(1);
            }
            timeInSecond = currentInSecond;
        }
    }

    bool addUpdateHandlerRequested = false;
    bool clearUpdateHandlerRequested = false;

    /// <summary>
    /// The clear runs before pending additions, so handlers registered in the same frame as a clear
    /// request survive it.
    /// </summary>
    protected void OnTimerUpdate()
    {
        if (clearUpdateHandlerRequested)
        {
            updateHandlers.Clear();
            clearUpdateHandlerRequested = false;
        }
        if (addUpdateHandlerRequested)
        {
            updateHandlers.AddRange(tobeAddedUpdateHandlers);
            tobeAddedUpdateHandlers.Clear();
            addUpdateHandlerRequested = false;
        }

        TimerInSecond((int secondPassed) =>
        {
            foreach (var timerHandler in updateHandlers)
            {
                timerHandler.OnUpdate(secondPassed);
            }
        });
    }

    public void ClearUpdateHandlers() {
        clearUpdateHandlerRequested = true;
    }

    public void RegisterUpdateHandler(TimerHandler timerHandler)
    {
        tobeAddedUpdateHandlers.Add(timerHandler);
        addUpdateHandlerRequested = true;
    }
    
    /// <summary>
    /// Expects entry to carry a Collider2D; wp is tested as a world-space point.
    /// </summary>
    protected bool isOverlap(Vector3 wp, GameObject entry)
    {
        Collider2D m2d = entry.GetComponent<Collider2D>();
        if (m2d.OverlapPoint(wp))
        {
            return true;
        }
        return false;
    }

}
