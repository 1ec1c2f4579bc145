/*
 * Sound effects go out as one-shots on one source and music loops on another. Both toggles are
 * read from PlayerPrefs on every check, so a change takes effect at once, and the music source's
 * mute flag combines the saved toggle with a runtime mute.
 */
using UnityEngine;

/// <summary>
/// Sound effects and music. Both are on by default and their toggles are kept in PlayerPrefs;
/// nothing plays while sound is off, and music plays unless it is off or muted.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource sfxSource;
    public AudioSource musicSource;
    public AudioClip eatSound;
    public AudioClip grabBlock;
    public AudioClip dropBlockDirect;
    public AudioClip dropBlockWrong;
    public AudioClip reset;
    public AudioClip relive;
    public AudioClip addScore;
    public AudioClip combo2;
    public AudioClip combo3;
    public AudioClip combo4;
    public AudioClip combo5;
    public AudioClip combo6;
    public AudioClip graySound;
    /// <summary>
    /// Runtime mute only, never saved to PlayerPrefs.
    /// </summary>
    private bool isMuted;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        UpdateMusic();
        musicSource.loop = true;
        // Music always starts playing. Turning it off only mutes it, so turning it back on resumes
        // the loop instead of restarting it.
        musicSource.Play();
    }

    public void PlaySoundByClip(AudioClip clip, float volume = 1)
    {
        if (GetSfx())
        {
            sfxSource.PlayOneShot(clip, volume);
        }
    }

    public bool GetSfx()
    {
        // A missing key reads as 1 (on), and any stored value other than 1 counts as off.
        return PlayerPrefs.GetInt(Constant.soundToggleKey, 1) == 1;
    }

    public bool GetMusic()
    {
        return PlayerPrefs.GetInt(Constant.musicToggleKey, 1) == 1;
    }

    public void ToggleSound()
    {
        PlayerPrefs.SetInt(Constant.soundToggleKey, GetSfx() ? 0 : 1);
        PlayerPrefs.Save();
    }

    public void ToggleMusic()
    {
        PlayerPrefs.SetInt(Constant.musicToggleKey, GetMusic() ? 0 : 1);
        PlayerPrefs.Save();
        UpdateMusic();
    }

    public void MuteBGmusic(bool mute)
    {
        isMuted = mute;
        UpdateMusic();
    }

    void UpdateMusic()
    {
        // For example, MuteBGmusic(false) while the music toggle is off still leaves the music
        // muted.
        musicSource.mute = isMuted || !GetMusic();
    }
}
