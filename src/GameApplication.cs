/*
 * App entry that sets channel-specific behaviour and wires platform services at startup. Awake
 * stores the singleton, and it maps languages per channel. Audio, the game manager, notifications,
 * login and real-name checks are set up, then the splash screen plays before the start scene
 * loads. Focus changes reschedule the local reminder notifications.
 */
using ArabicSupport;
using UnityEngine;

public class GameApplication:YHApplicationImp {
	private static GameApplication _instance;
	public static GameApplication Instance{
		// If no instance exists yet, a new GameObject is made; its Awake assigns _instance.
		get{ return _instance ?? new GameObject ().AddComponent <GameApplication>(); }
	}
	public static string StartupScene = "GameScene";

	public override string[] fingerprintMD5 {
		get {
			// These three channels get null; all others get the two fingerprint strings.
			if (channel == Channel.android_xiaomi || channel == Channel.android_csj || channel == Channel.android_middleeast)
				return null;

			return new string[]{ 
				"4E:49:AD:72:06:2A:73:0D:F6:A2:B6:CF:10:E8:5D:06",
				"3C:15:D4:07:EE:66:38:3A:59:73:7B:EA:00:F0:A0:B4",
			};
		}
	}

	public bool isOversea{
		get {
			return channel == Channel.ios_appstore || channel == Channel.android_googleplay || channel == Channel.android_huawei;
		}
	}
	public bool myselfChannel{
		get {
			return channel == Channel.android_topon || channel == Channel.ios_inland || channel == Channel.android_vivo
				|| channel == Channel.android_oppo || channel == Channel.android_xiaomi;
		}
	}

	protected override void Awake(){
		// Assigned before base.Awake so Instance already returns this object during base setup.
		_instance = this;

		base.Awake ();

		ConfigManager.onLanguageConvert += (string language) => {
			// These channels are forced to chinese. Oversea channels turn chinese into
			// chinesetraditional, and the middle-east channel enables ArabicFixer and uses farsi.
			if(channel == Channel.ios_jrtt || channel == Channel.ios_inland)return "chinese";
			if(isOversea){
				if(language == "chinese")
					return "chinesetraditional";
			}else{
				if(channel == Channel.android_middleeast){
					ArabicFixer.needFix = true;
					return "farsi";
				}
			}
			return language;
		};

		Application.targetFrameRate = 60;

		SampleSound2D.OnKey2Audio = Sound2DKey2AudioProxy.OnKey2Audio;
		SampleSound2D.OnKey2AudioNoParam = Sound2DKey2AudioProxy.OnKey2AudioNoParam;

		GameManager.Init();
		gameObject.AddComponent<TaskManager>();

		Input.multiTouchEnabled = false;

		RegisterLocalNotification();

		Shader.DisableKeyword ("_CURVED_SHADOW");

		Login ();
		LauchRealNameSystem ();
		onGetRemoteParamsCompleted += ()=>{
			VersionUpgradeDialog.Show();
		};

		if(StartupScene != string.Empty){
			GameObject.Find("SplashNode").GetComponent<SplashNode>().Show(()=>{
				GameManager.ShowBanner(); 
				LoadingScene.GotoScene(StartupScene, "LoadingScene");
			});
		}
	}

	void LauchRealNameSystem(){
		// Handlers are attached before the service is registered and queried, so the first results
		// reach them.
		onRealNameVerifiedInfoGetted += (YHApplication.RealNameVerifiedModel model)=>{
			if(!model.isRealNameVerified){
				GameManager.needRealNameVerified = true;
			}
		};
		onAntiAddictionNotified += (YHApplication.AntiAddictionResultModel model)=>{
			YHApplication.AntiAddictionPolicy policy = model.antiAddictionPolicy;
			// Only a definite Adult or NotAdult policy clears the verification flag; other results
			// leave it as it was.
			if(policy == YHApplication.AntiAddictionPolicy.Adult || policy == YHApplication.AntiAddictionPolicy.NotAdult){
				GameManager.needRealNameVerified = false;
			}
			RealNameDialog.AntiAddictionNotified(model);
		};
		RegisterAntiAddictionService ();

		GetRealNameVerifiedInfo ();
	}

	void OnApplicationFocus(bool isFocus){
		// Pending reminders are cleared on every focus change, and three new ones are queued only
		// when focus is lost.
		ClearAllLocalNotifications ();
		if (!isFocus)
			AddCommonLocalNotifications (GameManager.GetText (MessageTemplate.Tem ("notify:nextday").text),
				GameManager.GetText (MessageTemplate.Tem ("notify:thirdday").text),
				GameManager.GetText (MessageTemplate.Tem ("notify:fourthday").text));
	}
}
