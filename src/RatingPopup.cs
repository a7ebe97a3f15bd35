/*
 * Drives a rating prompt shown inside the shared message popup. Reset shows the star-picking
 * screen, Rated records the chosen rating and swaps to a follow-up screen, and a handler on the
 * popup's close event logs a cancel when no rating was made. The _didRate flag links these steps,
 * so Reset must run before each showing.
 */
using UnityEngine;

public class RatingPopup : MonoBehaviour {
	public GameObject BadRatingScreen;
	public GameObject GoodRatingScreen;
	public GameObject RatingScreen;

	public exSpriteFont StarRatingText;
	public exSpriteFont RateUsText;
	public exSpriteFont TitleText;

	private bool _didRate;

	void Awake() {
		JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.OnPopupClosed += OnPopupClosed;
	}

	private void OnPopupClosed() {
		// Unity's bool check on objects is false for destroyed ones, so the handler exits if this
		// component or its object is gone or inactive, and only closes while this view is shown
		// are counted.
		if (!this || !gameObject || !gameObject.activeSelf) return;
		
		if (!_didRate)
			AnalyticsManager.LogSimpleEvent(AnalyticsManager.SimpleEventType.Rating_User_Canceled);
	}

	public void Reset() {
		RatingScreen.SetActive(true);
		BadRatingScreen.SetActive(false);
		GoodRatingScreen.SetActive(false);
		_didRate = false;
	}

	public void Rated(int rating) {
		_didRate = true;
		AnalyticsManager.LogRating(rating);

		RatingScreen.SetActive(false);
		// Ratings of 3 and below go to the bad screen. A 4 or 5 shows the good screen with the
		// beams, and the number goes into StarRatingText.
		if (rating <= 3) {
			BadRatingScreen.SetActive(true);
		} else {
			// Show the beams in good rating screen
			JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.Beams.SetActive(true);

			GoodRatingScreen.SetActive(true);
			StarRatingText.text = rating.ToString();
			RateUsText.text = "GOOGLE PLAY";
			RateUsText.scale = Vector2.one * 0.9f;
			TitleText.text += "Google Play";
			RateUsText.Commit();
		}
	}

	private void Support() {
		Application.OpenURL("https://help.example/Support.aspx");
		JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.Close(AnalyticsManager.ExtraData.Empty);
	}

	private void AppStore() {
		ExternalLinkManager.OpenAppInStore();
		JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.Close(AnalyticsManager.ExtraData.Empty);
	}
}
