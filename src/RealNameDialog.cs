/*
 * Shows one dialog on the root canvas or removes it when an anti-addiction result arrives, going
 * by GameManager.needRealNameVerified rather than the model, which is only logged.
 */
using UnityEngine;

public static class RealNameDialog {
	static GameObject sDialog;

	public static void AntiAddictionNotified(YHApplication.AntiAddictionResultModel model){
		Debug.Log ("RealNameDialog: " + model.antiAddictionPolicy + ", needRealNameVerified " + GameManager.needRealNameVerified);
		if (GameManager.needRealNameVerified) {
			// The stored reference keeps repeat results from stacking a second dialog.
			if (!sDialog) sDialog = YHUtils.Instantiate ("UI/Prefabs/RealNameDialog", YHUtils.RootCanvas.transform);
		} else if (sDialog) {
			Object.Destroy (sDialog);
		}
	}
}
