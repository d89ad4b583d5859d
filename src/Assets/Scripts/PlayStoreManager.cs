/*
 * Keeps a single persistent Google Play Services connector. Once readyToLogin is set elsewhere, it
 * connects if needed, loads achievements after the player connects, and unlocks on Google Play
 * each locally completed achievement that is not yet unlocked there. Handlers are subscribed in
 * Start and removed in OnDestroy. The connection-result handler stores whether login should be
 * skipped on the next run, sets readyToGame and starts background music. Control runs from Start
 * or reconnectGooglePlay, through checkStoreConnection, OnPlayerConnected, LoadAchievements,
 * OnAchievementsLoaded and synchronizeAchievements, to unlockAchievement.
 */
using UnityEngine;
using System.Collections;
using SA.Common.Pattern;
using System.Collections.Generic;

public class PlayStoreManager : MonoBehaviour {

    /// <summary>
    /// Assigned by the first instance's Awake; any later instance destroys its own GameObject, so
    /// this stays the one that survives scene loads.
    /// </summary>
    public static PlayStoreManager Instance = null;

    private bool gpConnected = false;
    private bool achievementsLoaded = false;

    public bool readyToLogin = false;
    public bool readyToGame = false;

    public bool isInitialized {
        get { return Singleton<GooglePlayConnection>.Instance.IsInitialized;}
    }

    /// <summary>
    /// Same test as isStoreConnected: true only in STATE_CONNECTED, false for any other state.
    /// </summary>
    public bool isConnected() {
			var CurrentState = GooglePlayConnection.State;
            if(CurrentState == GPConnectionState.STATE_CONNECTED) {
				return true;
			}
		return false;	
    }

    void Awake() {
        //check if instance already exists
        if (Instance) {
            //if yes self destruction
            Destroy(gameObject);
        } else {
            //if not make this obect singleton
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
    }

    /// <summary>
    /// Subscriptions happen before the skip-login check, so the handlers are live even when no
    /// automatic connection starts, and a later reconnectGooglePlay still gets its results.
    /// </summary>
    private void Start() {                                          //listeners to GooglePlayConnection events
        GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;

        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
        GooglePlayConnection.ActionConnectionStateChanged += ActionConnectionStateChanged;

        GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
        GooglePlayManager.ActionAchievementUpdated += OnAchievementUpdated;
        GooglePlayManager.ActionOAuthTokenLoaded += ActionOAuthTokenLoaded;

        // With the stored skip flag set, no connection is attempted now; reconnectGooglePlay can
        // start one later.
        if (LevelManager.Instance.getSkipLoginState()) {                //skipping login attempt
            return;
        }

        StartCoroutine(checkStoreConnection());
    }

    public void reconnectGooglePlay() {
        StartCoroutine(checkStoreConnection());
    }

    /// <summary>
    /// Waits one frame at a time until readyToLogin becomes true. It then calls OnPlayerConnected
    /// directly when already connected, or else asks the connection singleton to Connect, in which
    /// case the outcome arrives later through the subscribed events.
    /// </summary>
    IEnumerator checkStoreConnection() {                  //called in Start()

        //checking if google play store is connected... if not it connects
        Debug.Log("checkStoreConnection() Store isInitialized = " + Singleton<GooglePlayConnection>.Instance.IsInitialized );

        while(readyToLogin == false) yield return null;     //czekam na MenuManager.cs

        Debug.Log("checkStoreConnection() - juz moge sie laczyc");

        if(isStoreConnected()) {
            Debug.Log("Already connected to Play Service");
            OnPlayerConnected();
        }   else {
           Debug.Log("Not Connected to Play Service...");
           Singleton<GooglePlayConnection>.Instance.Connect();
           yield return new WaitForSeconds(1f);
        }
        yield return null;
    }


    public bool isStoreConnected() {
        return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED ? true : false;
    }

    /// <summary>
    /// Removes itself before checking the result, so only the first achievements-loaded event is
    /// handled; on failure achievementsLoaded stays false and nothing is synchronized.
    /// </summary>
    private void OnAchievementsLoaded (GooglePlayResult result) {
					//removing listener
					GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;
		
					if (result.IsSucceeded) {
						achievementsLoaded = true;
						synchronizeAchievements();
						// achievements were successfully loaded from Google Play server and GooglePlayManager.Instance.Achievements now should be filled with latest achievements data
					}
    }

    /// <summary>
    /// Local achievements are matched to Google Play ones by CategoryName but unlocked by
    /// AchievNameGP, so both names must agree; entries not completed, not found or already unlocked
    /// are skipped.
    /// </summary>
    private void synchronizeAchievements () {        //this method synchronizes achievements in AchievManager with android onces

        if(AchievManager.Instance == null) return;

        List<Achievment> completedAchievements = AchievManager.Instance.getAchievmentsList();
        if(completedAchievements == null) {
            return;
        }

        for(int i = 0;i < completedAchievements.Count; i++) {
            Achievment achiev = completedAchievements[i];

            if(achiev.Completed) {

                string FridgeAchievmentName = achiev.CategoryName;
                GPAchievement gpAchiev = findAchievByName(FridgeAchievmentName);         //achievement on android list

                if(gpAchiev == null)
                    continue;

                if(gpAchiev.State != GPAchievementState.STATE_UNLOCKED) {       //if not actual unlocked on android list

                    unlockAchievement(achiev.AchievNameGP);

                }
                           
            }
        }
    }

    //we need to find and compare our naming to google plays naming which is the same without achievment_ prefix
    private GPAchievement findAchievByName(string nameToFind) {                    
        // Both sides are lower-cased, so the match ignores case: a local name "Level_Ten" finds a
        // Google Play entry "level_ten". Returns the first match, or null.
        nameToFind = nameToFind.ToLower();

        foreach(GPAchievement ach in GooglePlayManager.Instance.Achievements) {
            if(ach.Name.ToLower().Equals(nameToFind)) {
                return ach;
            }
        }

        return null;                    //could not find achievement in google play
    }

    public void showAllAchievements() {

		GooglePlayManager.Instance.ShowAchievementsUI();
    }

    public void unlockAchievement(string achievName) {

        // The prefix is added here, so "first_win" becomes "achievement_first_win".
        achievName = "achievement_" + achievName;

        GooglePlayManager.Instance.UnlockAchievement(achievName);
    }

    private void OnDestroy() {                                  //removing listeners from GooglePlayConnection
        if (!Singleton<GooglePlayConnection>.IsDestroyed) {
            GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
            GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;

            GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
            GooglePlayConnection.ActionConnectionStateChanged -= ActionConnectionStateChanged;
        }
        if (!Singleton<GooglePlayManager>.IsDestroyed) {
                GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;
                GooglePlayManager.ActionAchievementUpdated -= OnAchievementUpdated;
                GooglePlayManager.ActionOAuthTokenLoaded -= ActionOAuthTokenLoaded;
        }
    }

    private void OnPlayerDisconnected() {
        gpConnected = false;
    }

    /// <summary>
    /// gpConnected is set only when player data is available, while the achievement load is
    /// requested on every connect until a load has succeeded.
    /// </summary>
    private void OnPlayerConnected() {

        GooglePlayerTemplate player = GooglePlayManager.Instance.player;

		if (player != null) {
			gpConnected = true;
            //player loaded
		}

		if(!achievementsLoaded ) {									//retrieving key event
            GooglePlayManager.Instance.LoadAchievements();                //pobieranie osiagniec z icloud \ Google Play Services
		}
    }

    private void ActionConnectionStateChanged(GPConnectionState myState) {
    }

    /// <summary>
    /// Success clears the skip-login flag, and a result code named CANCELED sets it so the next
    /// Start makes no automatic attempt; other failures leave it unchanged. readyToGame and
    /// background music follow every result.
    /// </summary>
    private void ActionConnectionResultReceived(GooglePlayConnectionResult result) {         //when succesfully connected (or not), same time when playerConnected

        if(result.IsSuccess) {
            LevelManager.Instance.setSkipLogin(false);
        }else {
            if(result.code.ToString().Equals("CANCELED")) {
                LevelManager.Instance.setSkipLogin(true);
            }
        }

        readyToGame = true;
		MusicController.Instance.initBgMusic();

    }

    private void ActionOAuthTokenLoaded(string token) {
    }

    private void showDeviceUsers() {
        GooglePlayManager.Instance.RetrieveDeviceGoogleAccounts();
    }

    private void OnAchievementUpdated (GP_AchievementResult result) {
    }
}
