/*
 * Keeps one music player, created from a prefab and kept across scene loads, picks a clip for each
 * MusicEnum value and stores the on/off choice in LomConfigFactory. The main theme plays without
 * looping and is restarted by a TimerHandler. Timer handlers are added and cleared through request
 * flags that Update applies once per frame, before it ticks them once per new UTC second.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CLSCompliantAttribute(false)]
public class MusicManager : MonoBehaviour
{
    private static String MUSIC_CONFIG_KEY = "musicDisabled";
    private static MusicManager instance;
    public AudioSource musicSource;
    public AudioClip main_bg;
    public AudioClip questbattle;
    public AudioClip arenabattle;
    public AudioClip loading;
    public AudioClip bird5;

    public AudioClip dungeon_bg;
    public AudioClip dungeon_battle;
    public AudioClip mercamp_bg;
    public AudioClip guild_battle;

    public bool disable = false;

    private MusicEnum currentMusicEnum;

    private int timeInSecond = 0;

    private bool addUpdateHandlerRequested = false;
    private bool clearUpdateHandlerRequested = false;
    private List<TimerHandler> updateHandlers = new List<TimerHandler>();
    private List<TimerHandler> tobeAddedUpdateHandlers = new List<TimerHandler>();

    /// <summary>
    /// The first access creates the manager and, on Android, also the main-thread dispatcher that
    /// is stored in LomSceneManager.
    /// </summary>
    public static MusicManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Create();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;

        }
    }

    private static MusicManager Create()
    {
        if (Application.platform == RuntimePlatform.Android) {
            GameObject mainThreadDispatcherGameObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/common/UnityMainThreadDispatcher"));
            LomSceneManager.mainThreadDispatcher = mainThreadDispatcherGameObj.GetComponent<UnityMainThreadDispatcher>();
        }
        GameObject musicManagerGameObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/common/MusicManager"));
        return musicManagerGameObj.GetComponent<MusicManager>();
    }

    public void prepare()
    {
        String disabled = LomConfigFactory.Instance.getValue(MUSIC_CONFIG_KEY);
        // Only the stored value "1" disables music; a missing or different value leaves it
        // enabled.
        disable = "1".Equals(disabled);
    }

    public void setDisable(bool disable) {
        // Stop must come before the flag is set, because stopMusic returns early once disable is
        // true; in the reverse order the music would keep playing.
        if (disable) {
            stopMusic();
        }
        this.disable = disable;
        String value = disable ? "1" : "0";
        LomConfigFactory.Instance.setValue(MUSIC_CONFIG_KEY, value);
    }

    public void stopMusic()
    {
        // While disabled, this does nothing, so any clip still playing keeps running.
        if (disable)
        {
            return;
        }
        musicSource.Stop();
        if (currentMusicEnum == MusicEnum.MAIN_BG)
        {
            clearUpdateHandlerRequested = true;
        }
    }

    public void playMusic(MusicEnum musicEnum)
    {
        if (disable)
        {
            return;
        }
        bool loop = true;
        AudioClip clip = null;
        // A value with no matching case leaves clip null, so Play runs with no clip.
        switch (musicEnum)
        {
            case MusicEnum.ArenaBattle:
                clip = arenabattle;
                break;
            case MusicEnum.BIRD5:
                clip = bird5;
                break;
            case MusicEnum.DUNGEON_BATTLE:
                clip = dungeon_battle;
                break;
            case MusicEnum.DUNGEON_BG:
                clip = dungeon_bg;
                break;
            case MusicEnum.GUILD_BATTLE:
                clip = guild_battle;
                break;

            case MusicEnum.LOADING:
                clip = loading;
                break;
            case MusicEnum.MAIN_BG:
                clip = main_bg;
                // The main theme does not loop; the timer from schedulingPlayMain restarts it
                // instead.
                loop = false;
                break;
            case MusicEnum.MERCAMP_BG:
                clip = mercamp_bg;
                break;

            case MusicEnum.QuestBattle:
                clip = questbattle;
                break;
        }
        // Replacing the main theme clears its replay timers, as stopping it does.
        if (currentMusicEnum == MusicEnum.MAIN_BG)
        {
            clearUpdateHandlerRequested = true;
        }
        currentMusicEnum = musicEnum;
        musicSource.clip = clip;
        musicSource.loop = loop;
        musicSource.Play();
        if (currentMusicEnum == MusicEnum.MAIN_BG)
        {
            // Each play of the main theme registers another timer; earlier ones are cleared by
            // stopMusic or the next playMusic while the main theme is current.
            schedulingPlayMain();
        }
    }

    private void schedulingPlayMain()
    {
        // Built with 4 * 35 = 140 and fed one-second ticks by OnTimerUpdate. Its callback restarts
        // the current clip and resets the handler.
        TimerHandler mainMusicTimer = new TimerHandler(4 * 35, delegate (TimerHandler pTimerHandler, int secondPassed) {
            musicSource.Play();
            pTimerHandler.Reset();
        });
        RegisterUpdateHandler(mainMusicTimer);
    }

    protected void TimerInSecond(Action<int> callback)
    {
        // Fires callback(1) at most once per frame, and only when the whole UTC second of the day
        // differs from the last one seen. A gap of several seconds still reports 1, and the
        // midnight wrap from 86399 to 0 also counts as a change.
        int timeInSecond = (int)System.DateTime.UtcNow.TimeOfDay.TotalSeconds;
        if (this.timeInSecond != timeInSecond)
        {
            callback(1);
            this.timeInSecond = timeInSecond;
        }
    }

    protected void OnTimerUpdate()
    {
        // Clearing runs before adding, so a timer registered in the same frame as a clear request
        // survives. For example, playMusic(MAIN_BG) while the main theme is current sets the clear
        // flag and queues a new timer; the next frame empties the list and then adds only the new
        // timer.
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
        TimerInSecond(delegate (int secondPassed) {
            foreach (TimerHandler timerHandler in updateHandlers)
            {
                timerHandler.OnUpdate(secondPassed);
            }
        });
    }

    public void RegisterUpdateHandler(TimerHandler timerHandler)
    {
        // New timers wait in this separate list, so registering one from inside a timer callback
        // cannot change updateHandlers during its foreach.
        tobeAddedUpdateHandlers.Add(timerHandler);
        addUpdateHandlerRequested = true;
    }

    void Update()
    {
        // On Android, Escape exits the app on every scene except the splash and confirm scenes.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if ((LomSceneManager.GetCurrentBreadcrumb().SceneType != typeof(SplashSceneController)) && (LomSceneManager.GetCurrentBreadcrumb().SceneType != typeof(ConfirmSceneController)))
            {
                AndroidSdkUtils.exit();
            }
        }
        // Timers advance only through this per-frame call.
        OnTimerUpdate();
    }
}
