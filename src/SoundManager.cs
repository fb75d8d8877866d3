/*
 * Keeps one persistent manager that plays looping music on bgmSource and short effects on pooled
 * SoundObject instances, loading clips from Resources by "BGM/name" or "SFX/name" paths and
 * caching them. Volumes come from PlayerPrefs at startup and take effect when set through the
 * properties. Each effect clip gets an ActiveSoundInfo holding up to five objects playing it. When
 * a SoundObject finishes, its callback removes it from that list and returns it to the shared pool
 * queue, and StopSFX returns all of them at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Per-clip record of the SoundObjects currently playing that clip, which one was used last
    /// (index), and when the clip last started.
    /// </summary>
    public class ActiveSoundInfo
    {
        public int index;
        public float lastPlayTime;
        public List<SoundObject> activeSoundObjList = new List<SoundObject>();

        /// <summary>
        /// Takes the object out of the list and keeps index on the object used last; when that one
        /// itself leaves, index moves to the one used before it.
        /// </summary>
        public void Remove(SoundObject soundObj)
        {
            int at = activeSoundObjList.IndexOf(soundObj);
            activeSoundObjList.Remove(soundObj);
            if (at <= index && activeSoundObjList.Count > 0)
            {
                // Example: five objects with index 2, removing slot 1 leaves four, and (2+3)%4 =
                // 1, the same object now one slot earlier.
                index = (index + activeSoundObjList.Count - 1) % activeSoundObjList.Count;
            }
        }
    }

    public enum SoundType
    {
        BGM,
        SFX,
    }

    /// <summary>
    /// LoadSound walks these values from none up to but not including outofindex, so new names go
    /// before outofindex and need a matching clip under a Resources BGM folder.
    /// </summary>
    public enum BGMName
    {
        none = -1,
        main_bgm,
        outofindex,
    }

    /// <summary>
    /// Same rule as BGMName, with clips under a Resources SFX folder.
    /// </summary>
    public enum SFXName
    {
        none = -1,
        btn_buy,
        btn_fail,
        btn_main,
        dia_get,
        docking_spin,
        newrecord,
        result_spaceman,
        shop_effect,
        shop_select,
        spaceship_die,
        spaceship_start,
        docking_start,
        outofindex,
    }

    static SoundManager s_instance = null;

    protected Transform m_cachedTransform;

    public GameObject soundSourcePool;
    public AudioSource bgmSource;

    private bool m_isInited = false;

    private float mMusic_Volume = 0;
    private float mSFX_Volume = 0;

    #region Property

    /// <summary>
    /// Creates the manager from the prefab on first use if none exists yet.
    /// </summary>
    public static SoundManager instance
    {
        get
        {
            if (s_instance == null)
            {
                CreateSoundManager();
            }

            return s_instance;
        }
    }

    public Transform cachedTransform
    {
        get
        {
            if (m_cachedTransform == null)
            {
                m_cachedTransform = transform;
            }
            return m_cachedTransform;
        }
    }

    public float Music_Volume
    {
        set
        {
            mMusic_Volume = value;
            ApplyVolum();
        }
        get { return mMusic_Volume; }
    }

    public float SFX_Volume
    {
        set
        {
            mSFX_Volume = value;
            ApplyVolum();
        }
        get { return mSFX_Volume; }
    }

    #endregion

    #region AudioClip Pool

    public GameObject soundObjPrefab;

    Queue<SoundObject> m_soundObjectPool = new Queue<SoundObject>();

    #endregion

    Dictionary<AudioClip, ActiveSoundInfo> m_activeSoundInfo = new Dictionary<AudioClip, ActiveSoundInfo>();

    Dictionary<string, AudioClip> m_sounds = new Dictionary<string, AudioClip>();

    string m_prevBgm = string.Empty;

    public static void CreateSoundManager()
    {
        if (s_instance == null)
        {
            // Instantiating runs Awake on the new copy, which already sets s_instance and loads
            // data; the assignment after it refers to the same object.
            GameObject soundPrefab = Resources.Load("Sound/SoundManager", typeof(GameObject)) as GameObject;
            GameObject soundTemp = GameObject.Instantiate(soundPrefab);
            s_instance = soundTemp.GetComponent<SoundManager>();
        }
    }
    void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }

        // Survives scene loads, so the pool and clip cache carry across scenes.
        DontDestroyOnLoad(gameObject);
        _init();
    }

    void OnDestroy()
    {
        s_instance = null;
    }

    public void Init()
    {
        _init();
    }

    void _init()
    {
        // The flag makes a call to Init after Awake do nothing, so clips and settings are not
        // reloaded.
        if (m_isInited == false)
        {
            LoadData();
            LoadSound();
            m_isInited = true;
        }
    }

    #region SoundData Load Save


    public void LoadData()
    {
        // Defaults to full volume (1) when nothing is saved; the volume setters do not save, so
        // SaveData must be called to keep changes.
        mMusic_Volume = PlayerPrefs.GetFloat("BGM_Volume", 1);
        mSFX_Volume = PlayerPrefs.GetFloat("SFX_Volume", 1);
    }

    public void SaveData()
    {
        PlayerPrefs.SetFloat("BGM_Volume", Music_Volume);
        PlayerPrefs.SetFloat("SFX_Volume", SFX_Volume);
    }

    /// <summary>
    /// A volume of zero or less stops the music or all effects. The music volume is set on bgmSource,
    /// and a positive one resumes it only when it is not already playing.
    /// </summary>
    public void ApplyVolum()
    {
        bgmSource.volume = Music_Volume;
        if (Music_Volume <= 0)
        {
            StopBgm();
        }
        else if (!bgmSource.isPlaying)
        {
            PlayBgm();
        }

        if (SFX_Volume <= 0)
        {
            StopSFX();
        }
    }

    public void SoundClear()
    {
        m_sounds.Clear();
    }
    #endregion


    public void LoadSound()
    {
        // Clearing first keeps Add from meeting keys left by an earlier call.
        m_sounds.Clear();

        string componentName = string.Empty;

        for (BGMName bgm = BGMName.none; bgm < BGMName.outofindex; bgm++)
        {
            // Gives keys like "BGM/main_bgm", the same form _GetAudioClip builds, so preloaded
            // clips are found there.
            componentName = string.Format("{0}/{1}", SoundType.BGM.ToString(), bgm.ToString());
            var audio = Resources.Load(componentName, typeof(AudioClip)) as AudioClip;
            // Names with no clip, including none, are skipped.
            if (audio != null)
            {
                m_sounds.Add(componentName, audio);
            }
        }

        for (SFXName sfx = SFXName.none; sfx < SFXName.outofindex; sfx++)
        {
            componentName = string.Format("{0}/{1}", SoundType.SFX.ToString(), sfx.ToString());
            var audio = Resources.Load(componentName, typeof(AudioClip)) as AudioClip;
            if (audio != null)
            {
                m_sounds.Add(componentName, audio);
            }
        }
    }

    public void StopSFX()
    {
        foreach (var activeSound in m_activeSoundInfo)
        {
            for (int i = 0; i < activeSound.Value.activeSoundObjList.Count; i++)
            {
                // Passing true skips the end callback, which would otherwise remove the object
                // from the list being iterated and enqueue it a second time.
                activeSound.Value.activeSoundObjList[i].StopSound(true);
                m_soundObjectPool.Enqueue(activeSound.Value.activeSoundObjList[i]);
            }
            activeSound.Value.activeSoundObjList.Clear();
        }
    }

    public void StopBgm()
    {
        bgmSource.Stop();
    }

    public void PlayBgm()
    {
        bgmSource.Play();
    }

    public void PlayBgm(SoundType soundType, string name, float volume = 1f)
    {
        // Asking for the current track again only resumes it if stopped, so repeated calls do not
        // restart the music.
        if (m_prevBgm != name)
        {
            AudioClip playAudio = _GetAudioClip(soundType, name);
            if (playAudio != null)
            {
                // The clip is assigned and the name recorded even at zero volume, so a later
                // volume increase through ApplyVolum plays this track.
                bgmSource.clip = playAudio;

                if (Music_Volume > 0)
                {
                    // volume scales the saved music volume: 0.5 saved with 0.8 passed plays at
                    // 0.4.
                    bgmSource.volume = mMusic_Volume * volume;
                    bgmSource.loop = true;
                    bgmSource.pitch = 1.0f;
                    bgmSource.Play();
                }
            }
            m_prevBgm = name;
        }
        else
        {
            if (!bgmSource.isPlaying && Music_Volume > 0)
            {
                bgmSource.Play();
            }
        }
    }

    SoundObject GetSoundObject()
    {

        // Reuses a finished object first; new ones are parented under soundSourcePool at its
        // origin.
        if (m_soundObjectPool.Count > 0)
        {
            return m_soundObjectPool.Dequeue();
        }

        var soundObject = Instantiate(soundObjPrefab);
        soundObject.transform.parent = soundSourcePool.transform;
        soundObject.transform.localPosition = Vector3.zero;

        return soundObject.GetComponent<SoundObject>();
    }

    public void StopSound(SoundType soundType, string name)
    {
        AudioClip playAudio = _GetAudioClip(soundType, name);
        if (playAudio != null)
        {
            if (m_activeSoundInfo.ContainsKey(playAudio))
            {
                ActiveSoundInfo info = m_activeSoundInfo[playAudio];
                if (info.activeSoundObjList.Count > 0)
                {
                    // Stops only the object used last for this clip; its end callback then takes
                    // it out of the list and returns it to the pool.
                    info.activeSoundObjList[info.index].StopSound();
                }
            }
        }
    }

    /// <summary>
    /// Same as PlaySound but without the 0.1 second repeat limit, so rapid UI presses each play.
    /// </summary>
    public void PlayUISound(SoundType soundType, string name, bool isLoop = false)
    {
        if (SFX_Volume > 0)
        {
            AudioClip playAudio = _GetAudioClip(soundType, name);
            if (playAudio != null)
            {
                ActiveSoundInfo info = null;
                if (m_activeSoundInfo.ContainsKey(playAudio))
                {
                    info = m_activeSoundInfo[playAudio];
                }
                else
                {
                    info = new ActiveSoundInfo();
                    m_activeSoundInfo.Add(playAudio, info);
                }

                // At five objects the list stops growing and the next slot is restarted in turn:
                // index 4 wraps to 0, cutting that copy short.
                if (info.activeSoundObjList.Count >= 5)
                {
                    info.index = (info.index + 1) % 5;
                }
                else
                {
                    info.activeSoundObjList.Add(GetSoundObject());
                    info.index = info.activeSoundObjList.Count - 1;
                }
                info.lastPlayTime = RealTime.time;
                SoundObject soundObj = info.activeSoundObjList[info.index];
                // PlaySound replaces the object's end callback, so a restarted object is removed
                // and pooled only once, when its latest play ends.
                soundObj.PlaySound(playAudio, () =>
                {
                    info.Remove(soundObj);
                    m_soundObjectPool.Enqueue(soundObj);
                }, mSFX_Volume, isLoop);

            }
        }
    }

    public void PlaySound(SoundType soundType, string name, bool isLoop = false)
    {
        if (SFX_Volume > 0)
        {
            AudioClip playAudio = _GetAudioClip(soundType, name);
            if (playAudio != null)
            {
                ActiveSoundInfo info = null;
                if (m_activeSoundInfo.ContainsKey(playAudio))
                {
                    info = m_activeSoundInfo[playAudio];
                    //최근에 플레이된 같은 사운드리스트가 0.1초 이내라면, 요청 무시
                    if (info.lastPlayTime + 0.1f > RealTime.time)
                    {
                        // lastPlayTime changes only when a play goes ahead, so a burst of calls
                        // plays at most once per 0.1 seconds: a play at 2.00 blocks a call at 2.05
                        // but not one at 2.11.
                        return;
                    }
                }
                else
                {
                    info = new ActiveSoundInfo();
                    m_activeSoundInfo.Add(playAudio, info);
                }

                if (info.activeSoundObjList.Count >= 5)
                {
                    info.index = (info.index + 1) % 5;
                }
                else
                {
                    info.activeSoundObjList.Add(GetSoundObject());
                    info.index = info.activeSoundObjList.Count - 1;
                }
                info.lastPlayTime = RealTime.time;
                SoundObject soundObj = info.activeSoundObjList[info.index];
                soundObj.PlaySound(playAudio, () =>
                {
                    info.Remove(soundObj);
                    m_soundObjectPool.Enqueue(soundObj);
                }, mSFX_Volume, isLoop);

            }
        }
    }

    /// <summary>
    /// Checks the cache first; a clip found in Resources is cached, while a missing one returns
    /// null and is looked up again on every call.
    /// </summary>
    AudioClip _GetAudioClip(SoundType soundType, string name)
    {
        string componentName = string.Format("{0}/{1}", soundType.ToString(), name);

        AudioClip ac = null;
        if (m_sounds.ContainsKey(componentName))
        {
            ac = m_sounds[componentName];
        }
        else
        {
            ac = Resources.Load(componentName, typeof(AudioClip)) as AudioClip;
            if (ac != null)
            {
                m_sounds.Add(componentName, ac);
            }
        }

        return ac;
    }
}
