/*
 * Mediates rewarded video ads between Unity Ads and Chartboost, and runs an AdMob bottom banner
 * from one persistent singleton. Start picks a random provider order, samples reachability, waits
 * for Chartboost to initialize and starts a ten-second loop that re-caches Chartboost videos while
 * online. mediateRewardAd shows the first ready provider in that order and pauses music. The Unity
 * Ads callback or the Chartboost delegates then unpause music and route to giveReward, skippedAd
 * or failedAd. Those three notify whichever of PlayManagerPhysics, MenuManager or ThemesChooser
 * currently has an instance, checked in that order, while the banner is created lazily on first
 * show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ChartboostSDK;
using UnityEngine.Advertisements;

public enum AdOrder {UnityAds, Chartboost, AdColony}
public enum AdType {ShopAd, DontWaitAd, DoubleCoinsAd}
public enum AdResult {None, Success, Skip, Fail}

public class AdManager : MonoBehaviour {
    /// <summary>
    /// Set by the first AdManager to wake; any later copy destroys itself in Awake.
    /// </summary>
    public static AdManager Instance;
    bool activeAgeGate;
    bool chartboostAdsReady = false;

    /// <summary>
    /// Two-slot provider priority, filled by setAdsStandardOrder in Start before any show request
    /// walks it.
    /// </summary>
    AdOrder[] adOrder = new AdOrder[2];
    const string unityAdsRewardedZoneId = "rewardedVideo";
    bool unityAdsTestMode = false;
    bool unityAdsReady = false;

    bool autocache = true;
    bool showRewardedVideo = true;

    bool userOnline;
    /// <summary>
    /// Reset to false just before a Chartboost show and set true on completion, so the dismiss and
    /// close handlers can tell a finished video from an abandoned one.
    /// </summary>
    bool chartboostAdComplete = false;

    private string version = "1.1";

    private string adColonyAppId = "YOUR_ADCOLONY_APP_ID";
    private Dictionary<string, ADCVideoZone> videoZones = new Dictionary<string, ADCVideoZone>();
    bool adColonyReady = false;

    GoogleMobileAds.Api.BannerView bannerView;
    bool admobReady;
    bool bannerVisible;
    int bannersLoaded;
    private string admobUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";

    bool testUnityAdsReady = true;
    bool testChartboostReady = true;
    bool testAdColonyReady = true;

    void Awake() {
        // A duplicate destroys its own GameObject, so only one manager survives scene loads.
        if (Instance) {
            Destroy(gameObject);
        } else {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
    }

    // Use this for initialization
    void Start() {
        setAdsStandardOrder();
        checkInternetConnection();
        StartCoroutine(initChartboost());
        StartCoroutine(checkAdSystems());
    }

    void checkInternetConnection() {
        // Only NotReachable counts as offline; both carrier data and local network reachability
        // count as online.
        userOnline = Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Each pass waits first, so the first check runs ten seconds after Start; only Chartboost is
    /// re-cached here, while Unity Ads readiness is just queried at show time.
    /// </summary>
    IEnumerator checkAdSystems() {
        WaitForSeconds delay = new WaitForSeconds(10);

        while (true) {
            yield return delay;
            checkInternetConnection();
            if (userOnline) {
                //If an ad system is not ready but does have a connection to the Internet, try to load an ad        
                if (Chartboost.isInitialized() && !Chartboost.hasRewardedVideo(CBLocation.Default))
                    Chartboost.cacheRewardedVideo(CBLocation.Default);
            }
        }
    }

    #region Method to call for show ads
    public void mediateRewardAd() {
        checkInternetConnection();
        if (!userOnline) {
            UIManager.Instance.showCantShowAdOfflineMsg();
            failedAd();
        } else {
            // The dev flag takes the Unity Ads Finished path directly, so the reward is granted
            // with no network ad shown.
            if (LevelManager.devTestAds) {
                handleUnityAdsShowResult(ShowResult.Finished);
                return;
            }
            // Marks that a show was started, not that it finished, and stops later providers in
            // the order from also being shown.
            bool userHasSeenVideo = false;

            for (int i = 0; i < adOrder.Length; i++)
            {
                AdOrder ad = adOrder[i];
                if (!userHasSeenVideo)
                {
                    // With order Chartboost, UnityAds and no cached Chartboost video, pass 0 shows
                    // nothing and pass 1 shows Unity Ads if its zone is ready.
                    if (ad == AdOrder.UnityAds && Advertisement.IsReady(unityAdsRewardedZoneId) && testUnityAdsReady)
                    {
                        userHasSeenVideo = true;
                        MusicController.Instance.pauseMusic();
                        var options = new ShowOptions { resultCallback = handleUnityAdsShowResult };
                        Advertisement.Show(unityAdsRewardedZoneId, options);
                    }

                    if (ad == AdOrder.Chartboost && Chartboost.isInitialized() && testChartboostReady && Chartboost.hasRewardedVideo(CBLocation.Default))
                    {
                        userHasSeenVideo = true;
                        MusicController.Instance.pauseMusic();
                        chartboostAdComplete = false;
                        Chartboost.showRewardedVideo(CBLocation.Default);
                    }

                    if (ad == AdOrder.AdColony)
                    {
                    }
                }
            }

            // Reached when no provider in the order was ready, so the player sees a message and
            // the active screen gets the failure path.
            if (!userHasSeenVideo) {
                UIManager.Instance.showNoVideoMsg();
                failedAd();
            }
        }
    }
    #endregion

    #region UNITY ADS
    private void handleUnityAdsShowResult(ShowResult result) {            
        // Music is unpaused before dispatch in every case, since it was paused just before
        // Advertisement.Show.
        MusicController.Instance.unPauseMusic();
        switch (result) {
            case ShowResult.Finished:
                {
                    giveReward();
                    break;
                }
            case ShowResult.Skipped:
                {
                    skippedAd();
                    break;
                }
            case ShowResult.Failed:
                {
                    failedAd();
                    break;
                }
        }
    }
    #endregion

    #region CHARTBOOST
    IEnumerator initChartboost() {
        int loop = 1;
        // Polls at most ten times at 0.5 s intervals, giving up after about five seconds;
        // delegates are attached only if initialization finished within that window.
        while (loop <= 10 && !Chartboost.isInitialized()) {
            yield return new WaitForSeconds(0.5f);
            loop++;
        }
        chartboostAdsReady = Chartboost.isInitialized();
        if (chartboostAdsReady) {
            Chartboost.setAutoCacheAds(autocache);
            SetupChartboostDelegates();
        }
    }

    void SetupChartboostDelegates() {
        Chartboost.didInitialize += didInitialize;
        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
        Chartboost.didCacheInPlay += didCacheInPlay;
        Chartboost.didFailToLoadInPlay += didFailToLoadInPlay;
        Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;
        Chartboost.willDisplayVideo += willDisplayVideo;
    }

    void didInitialize(bool status) {
    }

    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error) {
        MusicController.Instance.unPauseMusic();
        failedAd();
    }

    /// <summary>
    /// A dismiss with no prior completion is treated as a skip; after completion it does nothing,
    /// because the reward was already given.
    /// </summary>
    void didDismissRewardedVideo(CBLocation location) {
        if (!chartboostAdComplete) {
            MusicController.Instance.unPauseMusic();
            skippedAd();
        }
    }

    void didCloseRewardedVideo(CBLocation location) {
        // Music is unpaused here only for an incomplete video; didCompleteRewardedVideo already
        // unpaused it otherwise.
        if (!chartboostAdComplete) {
            MusicController.Instance.unPauseMusic();
        }
    }

    void didClickRewardedVideo(CBLocation location) {
    }

    void didCacheRewardedVideo(CBLocation location) {
    }

    bool shouldDisplayRewardedVideo(CBLocation location) {
        // Chartboost asks this before displaying; returning showRewardedVideo, which is true, lets
        // the video play.
        return showRewardedVideo;
    }

    /// <summary>
    /// The reward amount from Chartboost is not used; giveReward decides what the player gets.
    /// </summary>
    void didCompleteRewardedVideo(CBLocation location, int reward) {
        chartboostAdComplete = true;
        MusicController.Instance.unPauseMusic();
        giveReward();
    }

    void didDisplayRewardedVideo(CBLocation location) {
    }

    void didCacheInPlay(CBLocation location) {
    }

    void didFailToLoadInPlay(CBLocation location, CBImpressionError error) {
    }

    void didPauseClickForConfirmation() {
    }

    void willDisplayVideo(CBLocation location) {
    }

    #endregion
    /// <summary>
    /// The first non-null receiver wins, in the order PlayManagerPhysics, MenuManager,
    /// ThemesChooser; a design event is sent only for the gameplay and themes receivers.
    /// </summary>
    void giveReward() {
        if (PlayManagerPhysics.Instance != null)
        {
            PlayManagerPhysics.Instance.afterShowAd();
            
            AnalyticsManager.sendDesignEvent("view_ads:gameplay:50");
        }
        else if (MenuManager.Instance != null)
        {
            MenuManager.Instance.afterShowAd();
        }
        else if (ThemesChooser.Instance != null)
        {
            ThemesChooser.Instance.afterShowAd();   
            AnalyticsManager.sendDesignEvent("view_ads:themes:50");
        }
    }

    void skippedAd() {
        // A skip reaches a receiver only when MenuManager is the active one; during gameplay or
        // theme choosing the empty branches still stop it from falling through to MenuManager.
        if (PlayManagerPhysics.Instance != null)
        {
        }
        else if (MenuManager.Instance != null)
        {
            MenuManager.Instance.skippedAd();
        }
        else if (ThemesChooser.Instance != null)
        {
        }
    }

    void failedAd() {
        // Same precedence as skippedAd: only MenuManager gets failedAd, and only when no
        // PlayManagerPhysics instance exists.
        if (PlayManagerPhysics.Instance != null)
        {
        }
        else if (MenuManager.Instance != null)
        {
            MenuManager.Instance.failedAd();
        }
        else if (ThemesChooser.Instance != null)
        {
        }
    }
    #region Ads Order Functions
    void setAdsStandardOrder() {
        // Random.Range(0, 10) on ints yields 0 to 9; values 0 to 2, three in ten, put Unity Ads
        // first, and the other seven put Chartboost first.
        Random.seed = System.Environment.TickCount;
        int randomInt = Random.Range(0, 10);
        if (randomInt <= 2) {
            adOrder[0] = AdOrder.UnityAds;
            adOrder[1] = AdOrder.Chartboost;
        } else {
            adOrder[0] = AdOrder.Chartboost;
            adOrder[1] = AdOrder.UnityAds;
        }
    }

    #endregion

    #region Admob companion
    /// <summary>
    /// Builds a bottom SmartBanner, hooks its load events and requests an ad; the single yield
    /// exists only so this can be started as a coroutine.
    /// </summary>
    IEnumerator initAdmob() {
        bannerView = new GoogleMobileAds.Api.BannerView(admobUnitId, GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Bottom);
        bannerView.OnAdLoaded += HandleOnAdLoaded;
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;

        GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
        bannerView.LoadAd(request);

        yield return null;
    }

    public void HandleOnAdLoaded(object sender, System.EventArgs args) {
        admobReady = true;
        bannerVisible = true;
        // Counts every load event on the current view and is never reset, not even by
        // destroyAdmobBanner.
        bannersLoaded++;
    }

    public void HandleOnAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args) {
        admobReady = false;
        bannerVisible = false;
    }

    public string getAdmobState() {
        // Produces, for example, "True True 1" after the first successful load.
        return admobReady + " " + bannerVisible + " " + bannersLoaded;
    }

    public void showAdmobBanner() {
        // The first call creates and loads the banner instead of calling Show; later calls show
        // the existing view.
        if (bannerView != null)
        {
            bannerView.Show();
        }
        else {
            StartCoroutine(initAdmob());
        }
    }

    public void hideAdmobBanner() {
        if (bannerView != null) {
            bannerView.Hide();
            // admobReady is left true, so the state string can show a loaded but hidden banner.
            bannerVisible = false;
        }
    }

    public void destroyAdmobBanner() {
        if (bannerView != null) {
            bannerView.Destroy();
            // Clearing the field makes the next showAdmobBanner build and load a fresh banner.
            bannerView = null;
            admobReady = false;
            bannerVisible = false;
        }
    }
    #endregion
}
