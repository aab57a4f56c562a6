using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Sound effects, beside MusicManager: one source plays the short effects over each other, the
/// other plays the one looping effect (the horse, the ping) until stop. Clips are loaded from
/// Resources/Sounds/ by the SoundEnum name, in lower case, on first use.
/// </summary>
[CLSCompliantAttribute(false)]
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Persisted as "1" for disabled and "0" for enabled.
    /// </summary>
    private static String SOUND_CONFIG_KEY = "soundDisabled";
    private static SoundManager instance;
    public AudioSource soundSource;
    public AudioSource loopSource;

    public bool disable = false;

    private Dictionary<SoundEnum, AudioClip> clips = new Dictionary<SoundEnum, AudioClip>();

    /// <summary>
    /// Lazily creates a single persistent instance that survives scene loads.
    /// </summary>
    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject soundManagerGameObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/common/SoundManager"));
                instance = soundManagerGameObj.GetComponent<SoundManager>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public void prepare()
    {
        String disabled = LomConfigFactory.Instance.getValue(SOUND_CONFIG_KEY);
        disable = "1".Equals(disabled);
    }

    public void setDisable(bool disable)
    {
        if (disable)
        {
            stop();
        }
        this.disable = disable;
        LomConfigFactory.Instance.setValue(SOUND_CONFIG_KEY, disable ? "1" : "0");
    }

    public void play(SoundEnum soundEnum)
    {
        play(soundEnum, false);
    }

    /// <summary>
    /// A looping effect replaces the one looping before.
    /// </summary>
    public void play(SoundEnum soundEnum, bool loop)
    {
        if (disable)
        {
            return;
        }
        if (!clips.ContainsKey(soundEnum))
        {
            clips.Add(soundEnum, Resources.Load<AudioClip>("Sounds/" + soundEnum.ToString().ToLower()));
        }
        AudioClip clip = clips[soundEnum];
        if (loop)
        {
            loopSource.clip = clip;
            loopSource.loop = true;
            loopSource.Play();
        }
        else
        {
            soundSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Stops the looping effect; short effects play out.
    /// </summary>
    public void stop()
    {
        if (disable)
        {
            return;
        }
        loopSource.Stop();
    }
}
