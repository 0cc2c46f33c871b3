/*
 * Plays sound effects and looping background music, and keeps a global on/off switch. Effects are
 * looked up by name in the inspector-filled sound_List and played as one-shot clips at the main
 * camera. Background tracks are chosen by E_BgMusic from four assigned clips and played on this
 * object's AudioSource, which must exist. The static SoundEnable flag is checked before every
 * play, and setSoundState saves changes into the Lua player info.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework.Manager;
using UI;

public class SoundManager : MonoBehaviour
{
    public enum E_BgMusic
    {
        E_EnterGame =0, //进入游戏
        E_Endless   =1, //无尽-熊快跑
        E_Stage     =2, //关卡-熊快跑
        E_Boss      =3, //Boss-熊快跑
    }

    [System.Serializable]
    public class SoundGroup
    {
        public AudioClip audioClip;
        public string soundName;
    }

    public List<SoundGroup> sound_List = new List<SoundGroup>();

    public AudioClip bgmSound;
    public AudioClip EndlessSound;
    public AudioClip StageSound;
    public AudioClip BossSound;

    /// <summary>
    /// Static and shared by all callers. setSoundState is the only code here that changes it.
    /// </summary>
    public static bool SoundEnable = true;

    public static SoundManager Instance;

    public void Start()
    {
        GameObject.DontDestroyOnLoad(this.gameObject);

        // Instance is assigned in Start, so it is null to any caller before this component's Start
        // has run.
        Instance = this;
    }

    public bool getSoundState()
    {
        return SoundEnable;
    }

    /// <summary>
    /// Does nothing when the state is unchanged. Turning sound off stops the music. Either way 1 or
    /// 0 is written to m_soundState and the Lua player info is saved before the flag changes.
    /// Turning sound on does not restart the music.
    /// </summary>
    public void setSoundState(bool state)
    {
        if (state == SoundEnable)
        {
            return;
        }
        int newState = 1;
        if (state==false)
        {
            StopBGMusic();
            newState = 0;
        }
        LuaTable playerinfo = LuaManager .Instance["localdata/localplayerinfo"].getTable("LocalPlayerInfo");
        playerinfo["m_soundState"] = newState;
        LuaManager.callFunction("localdata/localplayerinfo", "LocalPlayerInfo.Save");

        SoundEnable = state;
    }

    public void PlayEffect(string _soundName)
    {
        if (!SoundEnable)
        {
            return;
        }
        int index = FindSound(_soundName);

        if (index >= 0)
        {
            // Unknown names are silently ignored, and for a duplicated name the first entry wins.
            AudioSource.PlayClipAtPoint(sound_List[index].audioClip, Camera.main.transform.position);
        }
    }

     public void PlayEffect(AudioSource effect)
    {
        if (!SoundEnable)
        {
            return;
        }
        if (effect != null)
        {
            effect.Play();
        }
    }

    /// <summary>
    /// Destroys every object named 'One shot audio', the name Unity gives the temporary objects
    /// created by PlayClipAtPoint, until Find returns null.
    /// </summary>
    public void StopEffect()
    {
        GameObject oneShotClone = GameObject.Find("One shot audio");
        while (oneShotClone != null)
        {
            DestroyImmediate(oneShotClone);
            oneShotClone = GameObject.Find("One shot audio");
        }
    }

    /// <summary>
    /// Restarts from the beginning even when the same track is already playing. An unlisted value
    /// keeps the previous clip.
    /// </summary>
    public void PlayBGMusic(E_BgMusic musicId)
    {
        if (!SoundEnable)
        {
            return;
        }
        AudioSource audiosource = GetComponent<AudioSource>();
        audiosource.Stop();
        switch (musicId)
        {
            case E_BgMusic.E_EnterGame:
                audiosource.clip = bgmSound;
                break;
            case E_BgMusic.E_Endless:
                audiosource.clip = EndlessSound;
                break;
            case E_BgMusic.E_Stage:
                  audiosource.clip = StageSound;
                break;
            case E_BgMusic.E_Boss:
                  audiosource.clip = BossSound;
                break;
            default:
                break;
        }
        audiosource.loop = true;
        audiosource.Play();
    }

    public void StopBGMusic()
    {
        AudioSource audiosource = GetComponent<AudioSource>();
        audiosource.Stop();
    }

    private int FindSound(string _soundName)
    {
        for (int i = 0; i < sound_List.Count; i++)
        {
            if (sound_List[i].soundName == _soundName)
            {
                return i;
            }
        }
        return -1;

    }

    void ManageBGM()
    {
    }
}
