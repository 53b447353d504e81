/*
 * Shows a dot hint on the sign-in button while sign-ins remain and one is allowed today.
 */
using UnityEngine;

public class GameSceneSigninButton:MonoBehaviour {
	GameObject mHomeDotHint;
	int mMaxSigninTimes;
	void Start () {
		InvokeRepeating ("OnTickBySecond", 0, 1);
		mHomeDotHint = YHUtils.Instantiate ("UI/Prefabs/HomeDotHint", transform);
		mMaxSigninTimes = SigninTemplate.Dic ().Count;
		// The same check also runs right after each sign-in, and OnDestroy unsubscribes so the
		// static event drops this component.
		GameManager.onSignin += OnTickBySecond;
	}

	void OnDestroy(){
		GameManager.onSignin -= OnTickBySecond;
	}

	void OnTickBySecond(){
		mHomeDotHint.SetActive (GameManager.signinTimes < mMaxSigninTimes && GameManager.canSignin);
	}
}
