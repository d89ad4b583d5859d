/*
 * Keeps one UIManager alive across scene loads, shows one short message at a time, and sends the
 * Escape (Android back) key to whatever backFunc is currently set. Every public message method
 * goes through showMsg, which clears any message already showing, puts the new text on fastMsg and
 * starts a coroutine that hides it after MSG_TIME seconds. stopUIEffects is the one place that
 * cancels that coroutine and hides the panel, so a timed hide and an early hide end in the same
 * state.
 */
using UnityEngine;
using System.Collections;

public delegate void BackFunc();

public class UIManager : MonoBehaviour {
    public static UIManager Instance;

    /// <summary>
    /// Called on each frame that Escape goes down; while it is null the key does nothing.
    /// </summary>
    public BackFunc backFunc;

    [SerializeField]
    private FastMsg fastMsg;

    private const float MSG_TIME = 3f;
    private Coroutine msgRoutine;

    void Awake() {
        // A later UIManager, such as one built by a reloaded scene, destroys its own object, so
        // Instance keeps pointing at the first one.
        if (Instance) {
            Destroy(gameObject);
        } else {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) && backFunc != null) {
            backFunc();
        }
    }

    private void showMsg(string msg) {
        // Stopping first cancels the older hide timer; without it that timer could hide this new
        // message before its three seconds are up.
        stopUIEffects();
        fastMsg.gameObject.SetActive(true);
        fastMsg.setTextMsg(msg);
        msgRoutine = StartCoroutine(hideMsgLater());
    }

    IEnumerator hideMsgLater() {
        yield return new WaitForSeconds(MSG_TIME);
        // Going through stopUIEffects also clears msgRoutine, so a later call does not try to stop
        // a coroutine that has already finished.
        stopUIEffects();
    }

    public void stopUIEffects() {
        if (msgRoutine != null) {
            StopCoroutine(msgRoutine);
            msgRoutine = null;
        }
        fastMsg.gameObject.SetActive(false);
    }

    public void showOfflineMsg() {
        showMsg("No internet connection");
    }

    public void showOfflineAlert() {
        showMsg("You are offline. Connect to the internet and try again");
    }

    public void showWaitMsg() {
        showMsg("Please wait...");
    }

    public void somethingGoesWrongMsg() {
        showMsg("Something went wrong. Try again later");
    }

    public void showAlreadyUnlockedMsg() {
        showMsg("Already unlocked");
    }

    public void showGameCenterNotLoggedAlert() {
        showMsg("Google Play store is not available");
    }

    public void showCantShowAdOfflineMsg() {
        showMsg("Can't show a video offline");
    }

    public void showNoVideoMsg() {
        showMsg("No video available. Try again later");
    }

    public void showLackInstagramMsg() {
        showMsg("Instagram is not installed");
    }

    public void showWallpaperMsg() {
        showMsg("Wallpaper saved to the gallery");
    }

    public void failWallpaperMsg() {
        showMsg("Wallpaper could not be downloaded");
    }

    public void showThanksForCoffeeWindow() {
        showMsg("Thank you for the coffee!");
    }

    public void exitGame() {
        new ExitGame().exitGame();
    }
}
