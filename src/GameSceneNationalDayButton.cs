using UnityEngine;
using UnityEngine.UI;

public class GameSceneNationalDayButton:MonoBehaviour {
	public Text countdownText;

	void Awake(){
		countdownText.text = string.Empty;
		// The per-second countdown starts only when under one day (86400 seconds) remains;
		// otherwise the text stays empty.
		if(GameManager.remainingNationalDayTime < 60 * 60 * 24)
			InvokeRepeating ("OnTickBySecond", 0, 1);
	}

	void OnTickBySecond(){
		// The button hides itself once the event ends.
		if (GameManager.isInNationalDay)
			countdownText.text = GameManager.nationalDayCountdownString;
		else
			gameObject.SetActive (false);
	}
}
