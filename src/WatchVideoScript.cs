/*
 * Offers a rewarded video from a panel hidden in Awake. Start fetches an ad, ShowPanel enables the
 * button only if one is ready, and WatchVideo subscribes to completion before showing the video,
 * so finishing it doubles coins.
 */
using UnityEngine;
using UnityEngine.UI;

public class WatchVideoScript : MonoBehaviour {

	public Button WatchVideoButton;
	public Text WatchVideoButtonMessage;

	void Awake() {
		this.gameObject.SetActive (false);
	}

	void Start() {
		AdBuddizBinding.RewardedVideo.Fetch ();
	}

	public void ShowPanel() {
		if (AdBuddizBinding.RewardedVideo.IsReadyToShow ()) {
			WatchVideoButton.interactable = true;
			WatchVideoButtonMessage.text = "Watch Video";
		} else {
			WatchVideoButton.interactable = false;
			WatchVideoButtonMessage.text = "Video Not Ready";
		}
		this.gameObject.SetActive (true);
	}

	public void HidePanel() {
		this.gameObject.SetActive (false);
	}

	public void WatchVideo() {
		AdBuddizRewardedVideoManager.didComplete += DidComplete;
		AdBuddizBinding.RewardedVideo.Show ();
		HidePanel ();
	}

	void OnDestroy() {
		AdBuddizRewardedVideoManager.didComplete -= DidComplete;
	}

	private void DidComplete() {
		Debug.Log ("Got video reward");
		HudPanel.Instance.SetCoinMultiplier (2);
		// Unsubscribing here means each WatchVideo subscription handles at most one completion.
		AdBuddizRewardedVideoManager.didComplete -= DidComplete;
	}
}
