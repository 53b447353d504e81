/*
 * Starts the whole app through Program.Start with a channel name, and sometimes an app tag, then
 * checks what start-up leaves behind: the chosen language, the package signature check, the splash
 * screen's logo and timing, the order of scenes, reminders scheduled on focus loss and the
 * real-name flag set by anti-addiction notices. The tests read the active scene's name to tell how
 * far start-up has got, and read log for messages from YHApplicationImp. The last two tests call
 * GameManager and LoadingScene directly without starting the app.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class AppTests : EngineTest
{
	static string ActiveScene => SceneManager.GetActiveScene().name;

	[Fact]
	public void StartOnXiaomiShowsSplashWithHealthTipsThenLoadsGameScene()
	{
		var app = Program.Start("android_xiaomi").GetComponent<GameApplication>();
		Assert.Equal("english", ConfigManager.language);
		Assert.True(GameManager.needRealNameVerified);
		Assert.False(Application.isQuitting);
		GameObject splash = GameObject.Find("SplashNode");
		// The health tips text fades in, so the test waits until its alpha reaches 1 before
		// checking the logo and the remote params.
		RunUntil(() => splash.transform.Find("Canvas/healthTips").GetComponent<UnityEngine.UI.Text>().color.a >= 1f);
		Assert.Equal(Vector2.zero, ((RectTransform)splash.transform.Find("Canvas/logoNode/aldatiaLogo")).anchoredPosition);
		// Login reads RemoteParams.json a tenth of a second after it is called, so by now the
		// params are read, and an upgrade dialog is expected to be showing along with a version of
		// 1.0.1.
		Assert.Equal("1.0.1", app.remoteParams["version"]);
		Assert.NotNull(GameObject.Find("VersionUpgradeDialog"));
		RunUntil(() => ActiveScene == "GameScene");
		// On this channel with no tag, the splash lasts about four seconds, matching the 4f row of
		// SplashShowsTheChannelsLogo.
		Assert.InRange(Time.time, 3.9f, 4.3f);
		Assert.Contains("[YH] banner shown", log);
		Assert.True(log.IndexOf("Scene loaded: LoadingScene") < log.IndexOf("Scene loaded: GameScene"));
		// Unity's bool conversion is false for a destroyed object, so this checks that the splash
		// was removed on the way to GameScene.
		Assert.False(splash);
	}

	[Fact]
	public void SignatureCheckFailsOnChannelWithFingerprintsAndSplashNeverEnds()
	{
		Program.Start("android_googleplay");
		// YHApplicationImp.Awake quits only when fingerprintMD5 is not null, and it reads no
		// package signature, so on this channel the app must supply a fingerprint list and the
		// check fails straight away.
		Assert.True(Application.isQuitting);
		Assert.Contains(log, l => l.StartsWith("[YH] signature check failed"));
		EngineLoop.Run(6f);
		// Six seconds is longer than the two and four seconds that other splashes take, yet the
		// app is still on Main.
		Assert.Equal("Main", ActiveScene);
	}

	[Theory]
	[InlineData("android_csj", "")]
	[InlineData("android_xiaomi", "1001-melralor")]
	public void SplashIsSkippedAtOnce(string channel, string appTag)
	{
		Program.Start(channel, appTag);
		Assert.Contains("[YH] banner shown", log);
		// Three frames at 60 per second are enough to reach GameScene, the same three frames
		// GotoSceneLoadsTheLoadingSceneFirst needs, so for these channel and tag pairs no splash
		// time passes at all.
		EngineLoop.Run(3f / 60f);
		Assert.Equal("GameScene", ActiveScene);
	}

	[Theory]
	[InlineData("android_middleeast", "", "fenradexLogo", 2f)]
	[InlineData("android_xiaomi", "taptap", "taptapLogo", 4f)]
	public void SplashShowsTheChannelsLogo(string channel, string appTag, string logo, float seconds)
	{
		Program.Start(channel, appTag);
		GameObject splash = GameObject.Find("SplashNode");
		Assert.True(splash.transform.Find("Canvas/logoNode/" + logo).gameObject.activeSelf);
		Assert.False(splash.transform.Find("Canvas/logoNode/ohayooLogo").gameObject.activeSelf);
		RunUntil(() => ActiveScene == "GameScene");
		// The window allows 0.1 s early and 0.3 s late around the splash length: 2 s for the
		// Middle East logo and 4 s for the taptap tag.
		Assert.InRange(Time.time, seconds - 0.1f, seconds + 0.3f);
	}

	[Fact]
	public void MiddleEastSpeaksFarsiWithArabicFix()
	{
		Program.Start("android_middleeast");
		Assert.Equal("farsi", ConfigManager.language);
		Assert.True(ArabicSupport.ArabicFixer.needFix);
	}

	[Theory]
	[InlineData("ios_jrtt", "en_US.UTF-8", "chinese")]
	[InlineData("android_googleplay", "zh_CN.UTF-8", "chinesetraditional")]
	[InlineData("android_googleplay", "en_US.UTF-8", "english")]
	[InlineData("android_xiaomi", "zh_CN.UTF-8", "chinese")]
	public void LanguageIsConvertedByChannel(string channel, string lang, string language)
	{
		// LANG is set before start, so the language depends on both the locale and the channel:
		// ios_jrtt gives chinese even for en_US, google play turns zh_CN into chinesetraditional,
		// and xiaomi turns it into chinese.
		System.Environment.SetEnvironmentVariable("LANG", lang);
		Program.Start(channel);
		Assert.Equal(language, ConfigManager.language);
		Assert.False(ArabicSupport.ArabicFixer.needFix);
	}

	[Fact]
	public void FocusLossClearsAndSchedulesThreeReminders()
	{
		GameObject go = Program.Start("android_xiaomi");
		var app = go.GetComponent<GameApplication>();
		EngineLoop.SendMessage(go, "OnApplicationFocus", false);
		// Focus is lost twice, yet only three reminders are listed: AddCommonLocalNotifications
		// appends, so without a clear before each add there would be six.
		EngineLoop.SendMessage(go, "OnApplicationFocus", false);
		Assert.Equal(new[] { "notify:nextday", "notify:thirdday", "notify:fourthday" }.Select(k => MessageTemplate.Tem(k).text), app.localNotifications.Select(n => n.text));
		// The delays come from AddCommonLocalNotifications, which schedules the i-th text i + 1
		// days ahead.
		Assert.Equal(new[] { 1.0, 2.0, 3.0 }, app.localNotifications.Select(n => n.delay.TotalDays));
		EngineLoop.SendMessage(go, "OnApplicationFocus", true);
		Assert.Empty(app.localNotifications);
	}

	[Theory]
	[InlineData(YHApplication.AntiAddictionPolicy.Adult, false)]
	[InlineData(YHApplication.AntiAddictionPolicy.NotAdult, false)]
	[InlineData(YHApplication.AntiAddictionPolicy.Guest, true)]
	public void AntiAddictionNoticeDecidesRealNameFlagAndDialog(YHApplication.AntiAddictionPolicy policy, bool stillNeeded)
	{
		var app = Program.Start("android_xiaomi").GetComponent<GameApplication>();
		app.NotifyAntiAddiction(policy);
		Assert.Equal(stillNeeded, GameManager.needRealNameVerified);
		// GameObject.Find gives null when nothing is found, so the cast is true only while a
		// RealNameDialog exists. A Guest notice keeps both the flag and the dialog, while Adult
		// and NotAdult clear both.
		Assert.Equal(stillNeeded, (bool)GameObject.Find("RealNameDialog"));
	}

	[Fact]
	public void GetTextLooksUpOnlyKeysStartingWithAt()
	{
		GameManager.Init();
		Assert.Equal("Textures/Terminal/terminal_english", GameManager.GetText("@110001"));
		// Only keys that begin with @ are looked up, so "@110001" gives its table text, and
		// "110001" comes back unchanged.
		Assert.Equal("110001", GameManager.GetText("110001"));
	}

	[Fact]
	public void GotoSceneLoadsTheLoadingSceneFirst()
	{
		// Before GotoScene, the test creates just one object: a TaskManager that is kept across
		// scene loads.
		Object.DontDestroyOnLoad(new GameObject("app").AddComponent<TaskManager>());
		LoadingScene.GotoScene("B", "A");
		EngineLoop.Frame(1f / 60f);
		// The first frame loads the second argument, A; the target scene B follows two frames
		// later.
		Assert.Equal("A", ActiveScene);
		EngineLoop.Frame(1f / 60f);
		EngineLoop.Frame(1f / 60f);
		Assert.Equal("B", ActiveScene);
	}
}
