/*
 * Continue-or-close panel: continue plays a rewarded video, and only a watched one calls the
 * continue callback and removes the panel; close shows an interstitial, reports its tag through
 * the track callback and removes the panel. Subclasses can swap the two ad tags, whose enum names
 * are passed on as strings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameSceneContinuePanel:MonoBehaviour {
	protected virtual GameManager.eAdsTag continueAdTag {
		get {
			return GameManager.eAdsTag.reward_continue;
		}
	}
	protected virtual GameManager.eAdsTag interAdTag {
		get {
			return GameManager.eAdsTag.inter_continue_close;
		}
	}

	Action<string> mContinueCallback;
	Action<string> mTrackCallback;

	public void Init(int continueTimes, bool newRecord, Action<string> continueCallback, Action<string> trackCallback){
		mContinueCallback = continueCallback;
		mTrackCallback = trackCallback;
		// Each Init call adds another listener to both buttons, so it should run once per panel.
		YHUtils.FindComponent<Button> (gameObject, "continueButton").onClick.AddListener (OnContinue);
		YHUtils.FindComponent<Button> (gameObject, "closeButton").onClick.AddListener (OnClose);
	}

	void OnContinue(){
		string tag = continueAdTag.ToString ();
		GameApplication.Instance.ShowRewardVideo (tag, (bool watched) => {
			if (!watched) return;
			mContinueCallback (tag);
			Destroy (gameObject);
		});
	}

	void OnClose(){
		string tag = interAdTag.ToString ();
		GameApplication.Instance.ShowInterstitial (tag);
		mTrackCallback (tag);
		Destroy (gameObject);
	}
}
