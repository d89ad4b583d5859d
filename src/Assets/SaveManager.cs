/*
 * Persists player progress and settings through one instance that survives scene loads. Each value
 * is stored under its own tag appended to a single save path. Every load first asks ES2.Exists for
 * that tag and otherwise returns a fixed default. A save and its load must use the same tag
 * literal, so each pair below only stays linked while those strings match. Nothing is cached here,
 * and every call goes straight to ES2.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SaveManager : MonoBehaviour {

	/// <summary>
	/// Set by the first instance to wake. Other code reaches the save store through this field.
	/// </summary>
	public static SaveManager Instance;

	void Awake () 
	{
		// Unity's bool conversion of an object is false for null or destroyed objects. A second
		// copy arriving with a later scene therefore destroys itself, and the first instance stays
		// in Instance.
		if (Instance) {
			Destroy(gameObject);
		} else {
			DontDestroyOnLoad(gameObject);
			Instance = this;
		}
	}

	/// <summary>
	/// Shared prefix of every tagged key below. If it changes, loads look under a different path
	/// and fall back to their defaults.
	/// </summary>
	private const string savePath = "dotbrain_v25.es";

	public bool existsSaveFile()
	{
		return ES2.Exists(savePath);
	}

	// unlocked skins list

	public HashSet<string> loadUnlockedSkins()
	{
		// Returns null rather than an empty set when nothing was saved, so callers must check
		// before using the result.
		if (ES2.Exists(savePath + "?tag=unlockedSkins")) {
			return ES2.LoadHashSet<string>(savePath + "?tag=unlockedSkins");
		} 
		else {
			return null;
		}
	}

	public void saveUnlockedSkins(HashSet<string> myUnlockedSkins)
	{
		ES2.Save<string>(myUnlockedSkins, savePath + "?tag=unlockedSkins");
	}

	// passed levels 

	public HashSet<string> loadPassedLevels()
	{
		if (ES2.Exists(savePath + "?tag=passLevels")) {
			return ES2.LoadHashSet<string>(savePath + "?tag=passLevels");
		} 
		else {
			return null;
		}
	}

	public void savePassedLevels(HashSet<string> myPassedLevels)
	{
		ES2.Save<string>(myPassedLevels, savePath + "?tag=passLevels");
	}


	// coins quantity

	public int loadCoinsQuantity()
	{
		int myCoinsQuantity = 0;

		if (ES2.Exists(savePath + "?tag=coins")) {
			myCoinsQuantity = ES2.Load<int> (savePath + "?tag=coins");
		}

		return myCoinsQuantity;
	}

	public void saveCoinsQuantity(int newCoinsQuantity)
	{
		ES2.Save<int>(newCoinsQuantity, savePath + "?tag=coins");
	}

	// gain coins quantity

	public int loadGainCoinsQuantity()
	{
		int myGainCoinsQuantity = 0;

		if (ES2.Exists(savePath + "?tag=gainCoins")) {
			myGainCoinsQuantity = ES2.Load<int> (savePath + "?tag=gainCoins");
		}

		return myGainCoinsQuantity;
	}

	public void saveGainCoinsQuantity(int newCoinsQuantity)
	{
		ES2.Save<int>(newCoinsQuantity, savePath + "?tag=gainCoins");
	}

	// spin quantity

	public int loadSpinsQuantity()
	{
		int myGainSpinsQuantity = 0;

		if (ES2.Exists(savePath + "?tag=spins")) {
			myGainSpinsQuantity = ES2.Load<int> (savePath + "?tag=spins");
		}

		return myGainSpinsQuantity;
	}

	public void saveSpinsQuantity(int newSpinsQuantity)
	{
		ES2.Save<int>(newSpinsQuantity, savePath + "?tag=spins");
	}

	// next spin Time

	public DateTime loadNextSpinTime()
	{
		DateTime nextSpinTime;
		if (ES2.Exists(savePath + "?tag=nextSpinTime")) {
			nextSpinTime = ES2.Load<DateTime> (savePath + "?tag=nextSpinTime");
		} else {
			// With nothing saved, the next spin is placed two hours after UnbiasedTime's current
			// time. That value is returned without being saved, so each call on a missing tag
			// computes a fresh time.
			return UnbiasedTime.Instance.Now().AddHours(2);
		}

		return nextSpinTime;
	}

	public void saveNextSpinTime(DateTime nextSpinTime)
	{
		ES2.Save<DateTime>(nextSpinTime, savePath + "?tag=nextSpinTime");
	}

	// end boost overall time

	public DateTime loadEndBoostTime()
	{
		DateTime endBoostTime;
		if (ES2.Exists(savePath + "?tag=endBoostTime")) {
			endBoostTime = ES2.Load<DateTime> (savePath + "?tag=endBoostTime");
		} else {
			// The default lies two hours before the current time, so with nothing saved the end
			// time is already in the past.
			return UnbiasedTime.Instance.Now().AddHours(-2);
		}

		return endBoostTime;
	}

	public void saveEndBoostTime(DateTime endBoostTime)
	{
		ES2.Save<DateTime>(endBoostTime, savePath + "?tag=endBoostTime");
	}


	public  void saveChooseTheme(string chooseTheme)
	{
		ES2.Save<string>(chooseTheme, savePath + "?tag=myTheme");
	}

	public  string loadChooseTheme()
	{
		// Null means no theme has been saved yet.
		string chooseTheme = null;

		if (ES2.Exists(savePath + "?tag=myTheme")) {
			chooseTheme = ES2.Load<string> (savePath + "?tag=myTheme");
		}

		return chooseTheme;
	}

	public bool loadSkipLogin()
	{
		bool skipLoginState = false;

		if (ES2.Exists(savePath + "?tag=skipLogin")) {
			skipLoginState = ES2.Load<bool> (savePath + "?tag=skipLogin");
		}

		return skipLoginState;
	}

	public void saveSkipLoginSetting(bool skipLoginState)
	{
		ES2.Save<bool>(skipLoginState, savePath + "?tag=skipLogin");
	}


	// Settings

	public bool loadUseBanner()
	{
		// Banner, music and effects default to on. Rate-us, skip-login and dalto default to off.
		bool useBannerState = true;

		if (ES2.Exists(savePath + "?tag=useBanner")) {
			useBannerState = ES2.Load<bool> (savePath + "?tag=useBanner");
		}

		return useBannerState;
	}

	public void saveUseBannerSetting(bool useBannerState)
	{
		ES2.Save<bool>(useBannerState, savePath + "?tag=useBanner");
	}

	public bool loadRateUs()
	{
		bool rateUsState = false;

		if (ES2.Exists(savePath + "?tag=rate")) {
			rateUsState = ES2.Load<bool> (savePath + "?tag=rate");
		}

		return rateUsState;
	}

	public void saveRateUsSetting(bool rateUsState)
	{
		ES2.Save<bool>(rateUsState, savePath + "?tag=rate");
	}

	public bool loadMusicSetting()
	{
		bool musicState = true;

		if (ES2.Exists(savePath + "?tag=music")) {
			musicState = ES2.Load<bool> (savePath + "?tag=music");
		}

		return musicState;
	}

	public void saveMusicSetting(bool musicState)
	{
		ES2.Save<bool>(musicState, savePath + "?tag=music");
	}

	public bool loadEffectsSetting()
	{
		bool effectsState = true;

		if (ES2.Exists(savePath + "?tag=effects")) {
			effectsState = ES2.Load<bool> (savePath + "?tag=effects");
		}

		return effectsState;
	}

	public void saveEffectsSetting(bool effectsState)
	{
		ES2.Save<bool>(effectsState, savePath + "?tag=effects");
	}

	public int loadShowNoMoveWindowSetting()
	{
		// Returns 100 until a value has been saved under the nomovewindow tag.
		int noMoveState = 100;

		if (ES2.Exists(savePath + "?tag=nomovewindow")) {
			noMoveState = ES2.Load<int> (savePath + "?tag=nomovewindow");
		}

		return noMoveState;
	}
	public void saveShowNoMoveWindowSetting(int noMoveState)
	{
		ES2.Save<int>(noMoveState, savePath + "?tag=nomovewindow");
	}


	public bool loadDaltoSetting()
	{
		bool daltoState = false;

		if (ES2.Exists(savePath + "?tag=dalto")) {
			daltoState = ES2.Load<bool> (savePath + "?tag=dalto");
		}

		return daltoState;
	}

	
	public void saveDaltoSetting(bool daltoState)
	{
		ES2.Save<bool>(daltoState, savePath + "?tag=dalto");
	}

	// social shares

	public void saveSocialShares(SocialShare myShares)
	{
		ES2.Save<SocialShare>(myShares, savePath + "?tag=socialShares");
	}
	
	public SocialShare loadSocialShares()
	{
		// Unlike the teacher states below, a missing record yields null here.
		SocialShare mySocialShares = null;
		
		if (ES2.Exists(savePath + "?tag=socialShares")) {
			mySocialShares = ES2.Load<SocialShare> (savePath + "?tag=socialShares");
		}
		
		return mySocialShares;
	}

	// teacher states
	public void saveTeacherStates(Teacher myTeacherState)
	{
		ES2.Save<Teacher>(myTeacherState, savePath + "?tag=teacherStates");
	}
	
	public Teacher loadTeacherStates()
	{
		Teacher myTeacherStates = null;
		
		if (ES2.Exists(savePath + "?tag=teacherStates")) {
			myTeacherStates = ES2.Load<Teacher> (savePath + "?tag=teacherStates");
		} 
		else {
			// A missing record yields a fresh Teacher with every flag false, so this method never
			// returns null.
			myTeacherStates = new Teacher();
		}
		
		return myTeacherStates;
	}
}
