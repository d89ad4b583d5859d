/*
 * Plays the game's background music and sound effects from one persistent object. The first
 * instance becomes the static Instance and survives scene loads, creating all its AudioSources on
 * its own GameObject; any later copy destroys itself. Switching between the main and gameplay
 * tracks cross-fades through coroutines and DOTween, and musicType records which track is current
 * so the generic play, stop, pause and unpause calls act on it. Play paths check LevelManager's
 * music or sound-effects setting before making sound.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public enum MusicType {Main, GamePlay}

public class MusicController : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; other scripts reach the controller through it.
    /// </summary>
    public static MusicController Instance;

    private AudioSource bgMusic;
    private AudioSource gamePlayMusic;
    private AudioSource introMusic;

    private AudioSource clickAudioSource;
    private AudioSource fortuneAudioSource;
    private AudioSource uiAudioSource;

    private AudioSource dotsAudioSource;
    private AudioSource plumAudioSource;

    private AudioSource gamePlayEffectAudioSource;
    private AudioSource fortuneEffectAudioSource;
    /// <summary>
    /// Pool of DOTS_POOL sources, filled only by initDotsAudios.
    /// </summary>
    private AudioSource[] dotsAudios = new AudioSource[DOTS_POOL];

    private const int DOTS_POOL = 20;

    [SerializeField]
    private AudioClip bgMusicClip;
    [SerializeField]
    private AudioClip gamePlayMusicClip;
    [SerializeField]
    private AudioClip clickClip;
    [SerializeField]
    private AudioClip plumClip;


    /// <summary>
    /// Indexed by playDotsClip; empty slots are skipped there.
    /// </summary>
    [SerializeField]
    private AudioClip[] dotsClips = new AudioClip[16];
    [SerializeField]
    private AudioClip fortuneClip;
    [SerializeField]
    private AudioClip unlockBrainClip;
    [SerializeField]
    private AudioClip drawCoinsClip;
    [SerializeField]
    private AudioClip drawOthersClip;
    [SerializeField]
    private AudioClip undoClip;
    [SerializeField]
    private AudioClip hintClip;
    [SerializeField]
    private AudioClip werbleClip;
    [SerializeField]
    private AudioClip introClip;

    /// <summary>
    /// Makes initBgMusic act once per controller.
    /// </summary>
    private bool isInited;

    /// <summary>
    /// Volume the music tracks fade up to, and the floor that playMusic restores.
    /// </summary>
    private const float BASE_VOLUME = 0.4f;

    private MusicType musicType;

    /// <summary>
    /// If an instance already exists, this duplicate destroys its whole GameObject, so one
    /// controller keeps the audio sources and musicType state.
    /// </summary>
    private void Awake()
    {
        if (Instance)
        {
            Destroy(this.gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
            this.bgMusic = addAudioSource(bgMusicClip, true, false, BASE_VOLUME);
            this.gamePlayMusic = addAudioSource(gamePlayMusicClip, true, false, BASE_VOLUME);
            this.introMusic = addAudioSource(introClip, false, false, BASE_VOLUME);
            this.plumAudioSource= addAudioSource(plumClip, false,false, 0.8f);
            // Effect sources start with a default clip; playSoundEffect with a clip argument
            // replaces it on each call, so dotsAudioSource and uiAudioSource end up playing other
            // clips.
            this.dotsAudioSource = addAudioSource(dotsClips[0], false, false, 0.8f);

            this.fortuneAudioSource = addAudioSource(fortuneClip, false, false, 0.8f);

            // Click and UI sources both start with clickClip but are separate, so a click does not
            // cut off an unlock sound.
            this.clickAudioSource = addAudioSource(clickClip, false, false, 0.6f);
            this.uiAudioSource = addAudioSource(clickClip, false, false, 0.6f);
            this.gamePlayEffectAudioSource= addAudioSource(undoClip, false, false, 0.6f);
            this.fortuneEffectAudioSource = addAudioSource(werbleClip, false, false, 0.6f);
        }
    }

    /// <summary>
    /// Adds DOTS_POOL extra sources at volume 0.8 with no clip set, storing them in dotsAudios.
    /// </summary>
    private void initDotsAudios()
    {


        for (int i=0;i<DOTS_POOL;++i)
        {
            AudioSource audioSource = this.gameObject.AddComponent<AudioSource>();
            audioSource.loop = false;
            audioSource.playOnAwake = false;
            audioSource.volume = 0.8f;
            dotsAudios[i] = audioSource;
        }
    }

    private AudioSource addAudioSource(AudioClip clip,bool loop, bool playAwake, float vol)
    {
        AudioSource audioSource = this.gameObject.AddComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.loop = loop;
        audioSource.playOnAwake = playAwake;
        audioSource.volume = vol;
        return audioSource;
    }

    void Start()
    {

    }

    public void initIntroMusic()
    {
        if (LevelManager.Instance.musicOn())
        {
            playIntroMusic();
        }
    }
    
    /// <summary>
    /// musicType is set before the music setting is checked, so a later playMusic after music is
    /// turned on starts the gameplay track even though no fade ran.
    /// </summary>
    public void switchMainToGameMusic()
    {   
        musicType = MusicType.GamePlay;
        if (!LevelManager.Instance.musicOn())
        {

            return;
        }
        StartCoroutine(switchMainToGameMusicCoroutine());
    }


    /// <summary>
    /// The old track fades linearly to 0 over 1.2 s and is stopped when the tween completes; the
    /// 1.3 s wait outlasts that fade, so the new track starts at volume 0 only after the old one
    /// has stopped, then fades up to BASE_VOLUME over 1.2 s. If the main track was not playing, the
    /// wait still happens.
    /// </summary>
    private IEnumerator switchMainToGameMusicCoroutine()
    {
        if (this.bgMusic.isPlaying)
        {
            DOTween.To(()=>this.bgMusic.volume,x=>this.bgMusic.volume=x,(float)0.0,1.2f)
                .SetEase(Ease.Linear).OnComplete(stopBgMusic);
        }
        yield return new WaitForSeconds(1.3f);
       this.gamePlayMusic.volume = 0;
       this.playGamePlayMusic();
       this.gamePlayMusic.DOFade(BASE_VOLUME, 1.2f);

    }

    public void switchGameToMainMusic()
    {
        musicType = MusicType.Main;
        if (!LevelManager.Instance.musicOn()) return;
        StartCoroutine(switchGameToMainMusicCoroutine());
    }


    /// <summary>
    /// Mirror of the main-to-game switch with the two tracks swapped, using the same 1.2 s fade and
    /// 1.3 s wait.
    /// </summary>
    private IEnumerator switchGameToMainMusicCoroutine()
    {
        if (this.gamePlayMusic.isPlaying)
        {
          
            DOTween.To(()=>this.gamePlayMusic.volume, x => this.gamePlayMusic.volume = x, (float)0.0, 1.2f)
                .SetEase(Ease.Linear).OnComplete(stopGamePlayMusic);
        }
        yield return new WaitForSeconds(1.3f);
        this.bgMusic.volume = 0;
        this.playBgMusic();
        this.bgMusic.DOFade(BASE_VOLUME, 1.2f);

    }





    public void initBgMusic()
    {
      
        // Later calls return at once; only the first call looks at the music setting.
        if (isInited) return;
        isInited = true;
        if (LevelManager.Instance.musicOn())
        {
            playBgMusic();
        }
        else
        {
            stopBgMusic();
        }
    }

    public void initGamePlayMusic()
    {
        if (LevelManager.Instance.musicOn())
        {
            playGamePlayMusic();
        }
        else
        {
            stopGamePlayMusic();
        }
    }

    /// <summary>
    /// The isPlaying checks in these play methods keep a playing track from restarting at its
    /// beginning.
    /// </summary>
    public void playIntroMusic()
    {
        if (!introMusic.isPlaying)
        {
            this.introMusic.Play();
        } 
    }

    public void playGamePlayMusic()
    {
        if (!gamePlayMusic.isPlaying)
        {
            this.gamePlayMusic.Play();
        }
        else
        {
 
        }
    }

    public void stopGamePlayMusic()
    {
        if (this.gamePlayMusic.isPlaying)
        {
            this.gamePlayMusic.Stop();
        }
    }

    public void playBgMusic()
    {
        if (!bgMusic.isPlaying)
        {
            this.bgMusic.Play();
        }
        else
        {
            
        }
    }

    public void stopBgMusic()
    {
        if (this.bgMusic.isPlaying)
        {
            this.bgMusic.Stop();
        }
    }

    public void stopMusic()
    {
        if (musicType == MusicType.Main)
        {
            stopBgMusic();
        }
        else if (musicType == MusicType.GamePlay)
        {
            stopGamePlayMusic();
        }
    }

    /// <summary>
    /// A fade-out or setVolumeBgMusic may have left the volume below BASE_VOLUME, for example at 0
    /// after a cross-fade stopped the track, so the volume is raised back before playing.
    /// </summary>
    public void playMusic()
    {
        if (musicType == MusicType.Main)
        {
            if (this.bgMusic.volume < BASE_VOLUME) this.bgMusic.volume = BASE_VOLUME;
            playBgMusic();
        }
        else if (musicType == MusicType.GamePlay)
        {
            if (this.gamePlayMusic.volume < BASE_VOLUME) this.gamePlayMusic.volume = BASE_VOLUME;
            playGamePlayMusic();

        }
    }

    public void pauseMusic()
    {
          if (musicType == MusicType.Main)
        {
            pauseBgMusic();
        } else if (musicType == MusicType.GamePlay)
        {
            pauseGamePlayMusic();
        }
    }

    public void unPauseMusic()
    {
        if (musicType == MusicType.Main)
        {
            unPauseBgMusic();
        } else if (musicType == MusicType.GamePlay)
        {
            unPauseGamePlayMusic();
        }
    }

    /// <summary>
    /// Pause and unpause do nothing while music is off, so a stopped or never-started track is left
    /// alone.
    /// </summary>
    public void pauseBgMusic()
    {
        if (LevelManager.Instance.musicOn())
        {
            if (this.bgMusic.isPlaying) this.bgMusic.Pause();
        }
    }

    public void unPauseBgMusic()
    {
        if (LevelManager.Instance.musicOn())
        {
            this.bgMusic.UnPause();
        }
    }

    public void pauseGamePlayMusic()
    {
        if (LevelManager.Instance.musicOn())
        {
            if (this.gamePlayMusic.isPlaying) this.gamePlayMusic.Pause();
        }
    }

    public void unPauseGamePlayMusic()
    {
        if (LevelManager.Instance.musicOn())
        {
            this.gamePlayMusic.UnPause();
        }
    }


    public void setVolumeBgMusic(float volume)
    {
        this.bgMusic.volume = volume;
    }

    /// <summary>
    /// The source is stopped before the setting is checked, so a request made while effects are off
    /// still cuts off the clip already playing on that source; the clip is swapped only when it
    /// will play.
    /// </summary>
    private void playSoundEffect(AudioSource audioSource,AudioClip soundToPlay)
    {
        if (audioSource.isPlaying) audioSource.Stop();
        if (LevelManager.Instance.soundEffectsOn())
        {
            audioSource.clip = soundToPlay;
            audioSource.Play();
        }
     }

    private void playSoundEffect(AudioSource audioSource)
    {
        if (audioSource.isPlaying) audioSource.Stop();
        if (LevelManager.Instance.soundEffectsOn())
        {
            audioSource.Play();
        }   
     }
     
    /// <summary>
    /// clipIdx must be within dotsClips; a null slot plays nothing and leaves any current dots
    /// sound running.
    /// </summary>
    public void playDotsClip(int clipIdx)
    {
        AudioClip clip = dotsClips[clipIdx];
        if (clip != null)
        {
            playSoundEffect(dotsAudioSource, clip);
        }
    }
    public void playPlumClip()
    {
        playSoundEffect(plumAudioSource);
    }

    public void playClickClip()
    {
        playSoundEffect(clickAudioSource);
    }

    public void playUnlockBrainClip()
    {
        playSoundEffect(uiAudioSource, unlockBrainClip);
    }

    public void playFortuneWheelClick()
    {
        playSoundEffect(fortuneAudioSource, fortuneClip);
    }

    /// <summary>
    /// Wheel click, coin draw and other draw share fortuneAudioSource, so starting one cuts off
    /// whichever of them is playing.
    /// </summary>
    public void playDrawCoinsClip()
    {
        playSoundEffect(fortuneAudioSource, drawCoinsClip);
    }

    public void playDrawOthersClip()
    {
        playSoundEffect(fortuneAudioSource, drawOthersClip);
    }

    /// <summary>
    /// Undo and hint share one source in the same way.
    /// </summary>
    public void playUseUndoClip()
    {
        playSoundEffect(gamePlayEffectAudioSource, undoClip);
    }

    public void playUseHintClip()
    {
        playSoundEffect(gamePlayEffectAudioSource, hintClip);
    }

    public void playWerbleClip()
    {
        playSoundEffect(fortuneEffectAudioSource, werbleClip);
    }

}
