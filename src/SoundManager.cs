using UnityEngine;

/// <summary>
/// Plays the game's clips (Resources/Sound/&lt;name&gt;) on the caller's AudioSource. Type 1 is music,
/// played only while GsGameData.bgmSwitch is on; type 2 is a sound effect, played only while
/// GsGameData.effetMusicSwitch is on.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
    public void playAudio(AudioSource source, string clipName, int type = 2, bool loop = false)
    {
        if (type == 1 && !Singleton<GsGameData>.Instance.bgmSwitch)
        {
            return;
        }
        if (type == 2 && !Singleton<GsGameData>.Instance.effetMusicSwitch)
        {
            return;
        }
        source.clip = Resources.Load<AudioClip>("Sound/" + clipName);
        source.loop = loop;
        source.Play();
    }

    public void pausePlayAudio(AudioSource source)
    {
        source.Pause();
    }

    public void continuePlayAudio(AudioSource source)
    {
        source.UnPause();
    }

    public void stopPlayAudio(AudioSource source)
    {
        source.Stop();
    }
}
