/*
 * Plays background music and sound effects through two AudioSources, with on/off settings saved in
 * PlayerPrefs. StartSound must run first. It takes the music source from this object, starts a
 * random track and applies the saved settings. The toggles save a setting and reapply both through
 * InitSound, and each Play method fires one clip on the effects source.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioClip[] bg_Sounds;

    public AudioClip buttonClick_Sfx;
    public AudioClip die_Sfx;
    public AudioClip collectLine_Sfx;
    public AudioClip selectBlock_Sfx;
    public AudioClip dropBlock_Sfx;
    public AudioClip rotateBlock_Sfx;
    public AudioClip blockWrong;
    public AudioSource soundFxSource;

    /// <summary>
    /// Stays null until StartSound fetches it from this GameObject, so SetVolumeBgSound,
    /// RandomBGSound and InitSound need StartSound to have run first.
    /// </summary>
    private AudioSource soundBgSource;
    public void SetVolumeBgSound(float _vol)
    {
        soundBgSource.volume = _vol;
    }

    public void StartSound()
    {
        this.soundBgSource = base.GetComponent<AudioSource>();
        this.RandomBGSound();
        this.InitSound();
    }

    public void RandomBGSound()
    {
        // With int bounds, Range excludes the maximum, so any index from 0 to bg_Sounds.Length - 1
        // can be chosen. An empty array makes the clip lookup throw.
        int index = UnityEngine.Random.Range(0, this.bg_Sounds.Length);
        this.soundBgSource.Stop();
        this.soundBgSource.clip = this.bg_Sounds[index];
        this.soundBgSource.Play();
    }

    /// <summary>
    /// true saves 1 and false saves 0 under SOUND_STATUS. Either way InitSound then reapplies both
    /// settings.
    /// </summary>
    public void TurnOnSound(bool _isOn)
    {
        if (_isOn)
        {
            PlayerPrefs.SetInt(ConstantKey.SOUND_STATUS, 1);
            PlayerPrefs.Save();
            this.InitSound();
        }
        else
        {
            PlayerPrefs.SetInt(ConstantKey.SOUND_STATUS , 0);
            PlayerPrefs.Save();
            this.InitSound();
        }
    }

    public void TurnOnOffMusic(bool _isOn)
    {
        if (_isOn)
        {
            PlayerPrefs.SetInt(ConstantKey.MUSIC_STATUS, 1);
            PlayerPrefs.Save();
            this.InitSound();
        }
        else
        {
            PlayerPrefs.SetInt(ConstantKey.MUSIC_STATUS, 0);
            PlayerPrefs.Save();
            InitSound();
        }
    }

    /// <summary>
    /// Muting is used instead of stopping, so the track position is kept. Missing keys default to
    /// 1, meaning on. Play runs only when the clip is not already playing, so toggling either
    /// setting does not restart it.
    /// </summary>
    private void InitSound()
    {
        int soundStatus = PlayerPrefs.GetInt(ConstantKey.SOUND_STATUS, 1);
        int musicStatus = PlayerPrefs.GetInt(ConstantKey.MUSIC_STATUS, 1);
        if (musicStatus == 1)
        {
            this.soundBgSource.mute = false;
            if (!this.soundBgSource.isPlaying)
            {
                this.soundBgSource.Play();
            }
        }
        else
        {
            this.soundBgSource.mute = true;
        }
        if (soundStatus == 1)
        {
            this.soundFxSource.mute = false;
        }
        else
        {
            this.soundFxSource.mute = true;
        }
    }

    public void PlayClickBtnSound()
    {
        this.soundFxSource.PlayOneShot(this.buttonClick_Sfx);
    }

    public void PlayDieSound()
    {
        this.soundFxSource.PlayOneShot(this.die_Sfx);
        // A new random track starts after the death sound, and it can be the track that was
        // already playing.
        RandomBGSound();
    }

    public void PlayCollectLineSound()
    {
        this.soundFxSource.PlayOneShot(this.collectLine_Sfx);
    }

    public void PlaySelectBlockSound()
    {
        this.soundFxSource.PlayOneShot(this.selectBlock_Sfx);
    }

    public void PlayDropBlockSound()
    {
        this.soundFxSource.PlayOneShot(this.dropBlock_Sfx);
    }

    public void PlayBlockWrongSound()
    {
        this.soundFxSource.PlayOneShot(this.blockWrong);
    }

    public void PlayRotateSound()
    {
        this.soundFxSource.PlayOneShot(this.rotateBlock_Sfx);
    }
}
