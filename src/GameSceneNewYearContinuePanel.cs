/*
 * Continue panel for the new-year mode that uses the shared continue-panel prefab. Only its reward
 * and interstitial ad tags differ from the base panel.
 */
using UnityEngine;

public class GameSceneNewyearContinuePanel:GameSceneContinuePanel {
	/// <summary>
	/// The panel is built by adding this subclass to the generic prefab, then passing the callbacks
	/// through to the base Init.
	/// </summary>
	public static void Create(Transform parent, System.Action<string> continueCallback, System.Action<string> trackCallback){
		YHUtils.Instantiate ("UI/Prefabs/GameScene/GameSceneContinuePanel", parent).AddComponent<GameSceneNewyearContinuePanel> ().Init (0, false, continueCallback, trackCallback);
	}

	protected override GameManager.eAdsTag continueAdTag {
		get {
			return GameManager.eAdsTag.reward_newyear_continue;
		}
	}
	protected override GameManager.eAdsTag interAdTag {
		get {
			return GameManager.eAdsTag.inter_newyear_end;
		}
	}
}
