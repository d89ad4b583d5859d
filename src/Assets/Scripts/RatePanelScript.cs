/*
 * Drives a rating prompt built from three optional panels: the enjoy question leads to either the
 * rate panel or the feedback panel, and closing hides this object and every panel. Each panel
 * reference is null-checked, so unassigned ones are skipped. runRatePivoty closes everything and
 * then opens the store page.
 */
using UnityEngine;

public class RatePanelScript : MonoBehaviour {

	[SerializeField]
	private GameObject enjoyQuestionPanel;
	[SerializeField]
	private GameObject rateQuestionPanel;
    [SerializeField]
    private GameObject feedbackQuestionPanel;
	
    private const string gameLink = "https://play.google.com/store/apps/details?id=com.lanvotra.pivoty";

	void Awake () {	}

	public void showEnjoyPanel() {
		if(enjoyQuestionPanel != null) {
			enjoyQuestionPanel.SetActive(true);
		}
	}

	public void showRatePanel() {

		if(enjoyQuestionPanel != null) {
			enjoyQuestionPanel.SetActive(false);
		}
		
		if(rateQuestionPanel != null) {
			rateQuestionPanel.SetActive(true);
		}
	}

    public void showFeedbackPanel() {

        if(enjoyQuestionPanel != null) {
            enjoyQuestionPanel.SetActive(false);
        }

        if(feedbackQuestionPanel != null) {
            feedbackQuestionPanel.SetActive(true);
        }
    }

	public void closeAllPanels() {
                                 
		// The root is deactivated first, and the child panels are still set inactive so the next
		// showEnjoyPanel starts with only the enjoy panel visible.
		this.gameObject.SetActive(false);
        
        if(enjoyQuestionPanel != null) {
			enjoyQuestionPanel.SetActive(false);
		}
		
		if(rateQuestionPanel != null) {
			rateQuestionPanel.SetActive(false);
		}

        if(feedbackQuestionPanel != null) {
            feedbackQuestionPanel.SetActive(false);
        }
	}

	public void runRatePivoty(){
		closeAllPanels();
		Application.OpenURL(gameLink);
	}

	public void permanentlyClose() {
		closeAllPanels();
	}

   
}
