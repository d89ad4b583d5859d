/*
 * Plays the intro logo animations, then loads the scene named in nextScene. With withLogoAnims
 * false it loads at once. Otherwise it waits for the first animator's current state to finish,
 * pauses 1 s, hides it and plays the second animator to its end. It then flags PlayStoreManager as
 * ready to log in and, unless login is skipped, waits for readyToGame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class IntroManager : MonoBehaviour {
    public static bool withLogoAnims = true;

    [SerializeField]
    string nextScene;
    [SerializeField]
    Animator myAnimator;
    [SerializeField]
    Animator belvoRaAnimator;
    
    

	
	void Start () {
        Application.targetFrameRate = 60;
        StartCoroutine(animControl());
    }

    IEnumerator animControl() {
        if (!withLogoAnims) {
            PlayStoreManager.Instance.readyToLogin = true;
            loadNextScene();
            yield break;
        }

        // normalizedTime reaches 1 at the end of one pass through the current state, so this waits
        // for a single full play.
        while (belvoRaAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) {
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        belvoRaAnimator.gameObject.SetActive(false);

        myAnimator.enabled = true;
        while (myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) {
            yield return null;
        }

        PlayStoreManager.Instance.readyToLogin = true;
        if (!LevelManager.Instance.getSkipLoginState()) {
            bool timeout = false;
            float startT = Time.realtimeSinceStartup;
            // The wait is capped at 7 s of real time, unaffected by timeScale, and the next scene
            // loads whether or not readyToGame became true.
            while (!PlayStoreManager.Instance.readyToGame && !timeout) {
                if (Time.realtimeSinceStartup - startT > 7f) {
                    timeout = true;
                }
                yield return null;
            }
        }

        loadNextScene();
    }

    bool animatorIsPlaying() {
        return myAnimator.GetCurrentAnimatorStateInfo(0).length > myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    void loadNextScene() {
        SceneManager.LoadScene(this.nextScene);
    }



}
