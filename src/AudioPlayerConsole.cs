/*
 * Plays background music and one-shot sound effects by cloning audio-source prefabs from Resources
 * under this object. BGM and SE off flags are persisted in StatusDataRecorder and honoured on
 * playback. Start copies the stored flags, and the click handlers toggle them, write them back,
 * and start or stop music. At most one music clone is kept in bgm, while each effect call spawns a
 * new non-looping clone.
 */
using UnityEngine;
using System;

public class AudioPlayerConsole : MonoBehaviour
{

    bool bgmOff = false;
    bool seOff = false;
    GameObject bgm;

    void Start()
    {
		// The flags start false and take the stored values here, so any call made before Start
		// uses the defaults.
		bgmOff = GameModel.Get<StatusDataRecorder>().BGMOff;
		seOff = GameModel.Get<StatusDataRecorder> ().SEOff;
    }

    public void OnClickSetBgm()
    {
        if (this.bgmOff)
        {
            // The flag is cleared before PlayBGM is called, because PlayBGM returns early while
            // bgmOff is true.
            this.bgmOff = false;
            PlayBGM(Resources.Load<GameObject>("AudioSources/MainBGM"));
        }
        else
        {
            this.bgmOff = true;
            StopAudio();
        }
		GameModel.Get<StatusDataRecorder> ().BGMOff = bgmOff;
    }

    public void OnClickSetSE()
    {
        if (this.seOff)
        {
            this.seOff = false;

        }
        else
        {
            this.seOff = true;
        }
		GameModel.Get<StatusDataRecorder> ().SEOff = seOff;
    }

	public void PlayBGM(GameObject source, float volume = 0.8f)
    {
        if (this.bgmOff)
        {
            return;
        }
        // Destroys the previous music clone, so a new call replaces the track instead of layering
        // it.
        if (this.bgm != null)
        {
            GameObject.Destroy(this.bgm.gameObject);
        }
		this.bgm = Linker.Get<CloneObjectCreater>().Create(source, transform);
        var component = this.bgm.GetComponent<AudioSource>();
        component.volume = volume;
        component.loop = true;

    }

    public void PlayButtonSE()
    {
        PlaySE(Resources.Load<GameObject>("AudioSources/ButtonSE"));
    }
	
	public void PlayBuySE()
	{
		PlaySE(Resources.Load<GameObject>("AudioSources/BuySE"));
	}
	
	public void PlayTapCoinSE()
	{
		PlaySE(Resources.Load<GameObject>("AudioSources/CoinSE"));
	}
	
	public void PlayFukidashiSE()
	{
		PlaySE(Resources.Load<GameObject>("AudioSources/FukidashiSE"), 1.0f);
	}

    public void PlayCloseSE()
    {
        PlaySE(Resources.Load<GameObject>("AudioSources/CloseSE"));
    }

    public void PlayTapNeetSE()
    {
        PlaySE(Resources.Load<GameObject>("AudioSources/NeetTapSE"), 0.3f);
    }

    public void PlayHeavyOKSE()
    {
        PlaySE(Resources.Load<GameObject>("AudioSources/HeavyOKSE"));
    }
    public void PlayLightOkSE()
    {
        PlaySE(Resources.Load<GameObject>("AudioSources/LightOKSE"));
    }

	public void PlayScreenShotSE()
	{
		PlaySE (Resources.Load<GameObject>("AudioSources/ScreenShotSE"));
	}
	
	public void PlayScrollSE()
	{
		PlaySE (Resources.Load<GameObject>("AudioSources/ScrollSE"));
	}
	
	public void PlayAudioSettingPageSE()
	{
		// Unlike PlaySE, this spawns the scroll sound without checking seOff, so it plays even
		// when effects are off.
		var source = Linker.Get<CloneObjectCreater> ().Create (Resources.Load<GameObject> ("AudioSources/ScrollSE"), transform);
		var component = source.GetComponent<AudioSource> ();
		component.volume = 0.8f;
		component.loop = false;
	}
	
	/// <summary>
	/// Volume defaults to 0.8. For example, PlayTapNeetSE passes 0.3 and PlayFukidashiSE passes
	/// 1.0.
	/// </summary>
	private void PlaySE(GameObject source, float volume = 0.8f)
    {
        if (this.seOff)
        {
            return;
        }
		var clone = Linker.Get<CloneObjectCreater>().Create(source, transform);
        var component = clone.GetComponent<AudioSource>();
        component.volume = volume;
        component.loop = false;
    }

    private void StopAudio()
    {
        if (this.bgm != null)
        {
            Debug.LogWarning("BGMを消す");
            UnityEngine.Object.Destroy(this.bgm);
        }
    }
}
