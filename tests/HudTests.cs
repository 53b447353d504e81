/*
 * Drives the HUD widgets and the stamp map renderer through fixed 1/60 s frames and checks their
 * visible state. The widgets are the HP bar, gunsight, tips, event and sign-in buttons, and the
 * new year continue panel. Helpers build a tagged main camera, or an HP bar bound to a fresh
 * Motorcycle on the root canvas. Several tests set Time.timeScale to 0 to show that tweens and
 * timers still advance. Stamp tests read the draws and vertices gathered in Graphics.draws and
 * GL.vertices, along with the global shader values the renderer sets.
 */
using System;
using System.Collections;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class HudTests : EngineTest
{
	static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.Frame(1f / 60f); }

	/// <summary>
	/// Compares both components to two decimal places, so positions that come out of float
	/// projection math still match.
	/// </summary>
	static void Near(float x, float y, Vector2 v) { Assert.Equal(x, v.x, 2); Assert.Equal(y, v.y, 2); }

	static Camera MainCamera(Vector3 position)
	{
		var go = new GameObject("MainCamera") { tag = "MainCamera" };
		go.transform.position = position;
		return go.AddComponent<Camera>();
	}

	/// <summary>
	/// Builds an HP bar on the root canvas and binds it to a new Motorcycle with the given HP.
	/// Callers run at least one frame before reading the bar.
	/// </summary>
	static GameSceneBloodGroove Groove(int hp)
	{
		var moto = new GameObject("moto").AddComponent<Motorcycle>();
		moto.HP = hp;
		GameSceneBloodGroove groove = GameSceneBloodGroove.Create(YHUtils.RootCanvas.transform);
		groove.player = moto;
		return groove;
	}

	[Fact]
	public void BloodGrooveShowsHPChangesWithAPunchAndFadesOnUnscaledTime()
	{
		GameSceneBloodGroove groove = Groove(100);
		CanvasGroup group = groove.ccGameSceneBloodGroove_CanvasGroup;
		Assert.Equal(0f, group.alpha);
		// With timeScale 0 the frames below still move the bar, so its tweens are not held back by
		// scaled time.
		Time.timeScale = 0f;
		Frames(4);
		Assert.Equal("100", groove.ccHP_Text.text);
		Assert.Equal(1f, groove.ccHPImage_Image.fillAmount);
		// The first HP reading counts as a change, so a punch is still lifting the root node here.
		// 61 frames later, just over a second, it has settled back to 0.
		Assert.True(groove.ccrootNodeTransform.localPosition.y > 5f);
		// A 63 hit leaves 37 of the 100 the bar started with, so the fill reads 0.37.
		groove.player.BeAttacked(63);
		Frames(61);
		Assert.Equal("37", groove.ccHP_Text.text);
		Assert.Equal(0.37f, groove.ccHPImage_Image.fillAmount, 3);
		Assert.Equal(0f, groove.ccrootNodeTransform.localPosition.y, 3);
		groove.Show();
		Frames(10);
		Assert.Equal(1f, group.alpha);
		// After a four-frame hide, one frame of Show puts alpha between 0.5 and 0.7, not at 0 or
		// 1. Ten more frames bring it back to 1.
		groove.Hide();
		Frames(4);
		groove.Show();
		Frames(1);
		Assert.InRange(group.alpha, 0.5f, 0.7f);
		Frames(10);
		Assert.Equal(1f, group.alpha);
	}

	[Fact]
	public void BloodGrooveRefreshesAndPunchesOnlyWhenHPChanges()
	{
		GameSceneBloodGroove groove = Groove(0);
		Frames(1);
		Assert.Equal("0", groove.ccHP_Text.text);
		Assert.Equal(0f, groove.ccHPImage_Image.fillAmount);
		Frames(61);
		// The punch has run out by now. With no HP change, two frames leave hand-written text in
		// place, and DOKill reports 0 tweens killed, so no new punch started.
		groove.ccHP_Text.text = "kept";
		Frames(2);
		Assert.Equal("kept", groove.ccHP_Text.text);
		Assert.Equal(0, groove.ccrootNodeTransform.DOKill());
	}

	[Fact]
	public void GunsightFollowsTreasureFromMainCameraToCanvasAndHidesAtOnce()
	{
		// The camera at (0, 3, -5) faces +z, so the aim point below is 10 units ahead and 1 unit
		// to the right.
		MainCamera(new Vector3(0f, 3f, -5f));
		GameSceneGunsight sight = GameSceneGunsight.Create();
		CanvasGroup group = sight.ccGameSceneGunsight_CanvasGroup;
		// Create puts the sight first among its siblings, so later canvas children draw over it.
		Assert.Equal(0, sight.transform.GetSiblingIndex());
		var treasure = new GameObject("treasure").AddComponent<Treasure>();
		treasure.gunSight = new GameObject("aim").transform;
		treasure.gunSight.position = new Vector3(1f, 3.6f, 5f);
		Frames(1);
		Assert.Equal(0f, group.alpha);
		sight.target = treasure;
		sight.Show();
		Frames(6);
		// 1 unit right at depth 10 of a 60 degree camera is 166.28 of 540 half-width canvas units
		Near(166.28f, 0f, sight.ccgunsightTransform.position);
		Assert.InRange(group.alpha, 0.1f, 0.9f);
		// Hide clears target and zeroes alpha in the same call, with no fade. With no target, 30
		// more frames and a moved aim point neither show the sight nor move it from its last
		// position.
		sight.Hide();
		Assert.Null(sight.target);
		Assert.Equal(0f, group.alpha);
		treasure.gunSight.position = Vector3.zero;
		Frames(30);
		Assert.Equal(0f, group.alpha);
		Near(166.28f, 0f, sight.ccgunsightTransform.position);
	}

	/// <summary>
	/// Finds the live tip by object name under the root canvas. A destroyed tip then compares false
	/// through Unity's bool conversion.
	/// </summary>
	static Tips Tip => YHUtils.RootCanvas.transform.Find("tips")?.GetComponent<Tips>();

	[Fact]
	public void TipSlidesInFadesOutAfterItsDurationThenANewOneIsBuilt()
	{
		Time.timeScale = 0f;
		Tips.Show("Hello");
		Tips tip = Tip;
		// With timeScale 0 a new tip starts transparent, 128 units right of its slot at y 500.
		// Thirty frames, half a second, slide it to x 0 and fade it in.
		Assert.Equal(new Vector3(128f, 500f, 0f), tip.transform.localPosition);
		Assert.Equal(0f, tip.ccTips_CanvasGroup.alpha);
		Frames(30);
		Assert.Equal(new Vector3(0f, 500f, 0f), tip.transform.localPosition);
		Assert.Equal(1f, tip.ccTips_CanvasGroup.alpha);
		Assert.Equal(new Vector2(144f, 64f), tip.ccTips_RectTransform.sizeDelta);
		Assert.NotNull(tip.ccText_Shadow);
		// After 130 frames in all the tip is alive but fading, and 12 frames later it is
		// destroyed. The next Show then builds a new tip at its own y, again starting 128 units
		// right.
		Frames(100);
		Assert.True(tip);
		Assert.InRange(tip.ccTips_CanvasGroup.alpha, 0.1f, 0.9f);
		Frames(12);
		Assert.False(tip);
		Tips.Show("Again", 300f);
		Assert.NotSame(tip, Tip);
		Assert.Equal(new Vector3(128f, 300f, 0f), Tip.transform.localPosition);
	}

	[Fact]
	public void SecondTipReplacesTextAndSizeAndGetsAFreshDuration()
	{
		Tips.Show("Hello");
		Tips tip = Tip;
		Frames(30);
		// A Show while a tip is visible reuses it. Text, font size and width change, but y stays
		// 500 although 100 is passed. The display time restarts: 145 frames after creation it is
		// still opaque, past the point where the first test's tip was fading, and 30 more frames
		// remove it.
		Tips.Show("Second message", 100f, 20);
		Assert.Same(tip, Tip);
		Assert.Equal("Second message", tip.ccText_Text.text);
		Assert.Equal(20, tip.ccText_Text.fontSize);
		Assert.Equal(new Vector2(204f, 64f), tip.ccTips_RectTransform.sizeDelta);
		Assert.Equal(500f, tip.transform.localPosition.y);
		Frames(115);
		Assert.Equal(1f, tip.ccTips_CanvasGroup.alpha);
		Frames(30);
		Assert.False(tip);
	}

	[Fact]
	public void NationalDayButtonIsEmptyAndHiddenOnceTheEventIsOver()
	{
		// The event runs Oct 1-7 by the clock: outside it the first tick hides the button.
		bool inEvent = GameManager.isInNationalDay;
		// remainingNationalDayTime is positive exactly when isInNationalDay holds, so the
		// expectations below hold whether or not the event is on.
		Assert.Equal(inEvent, GameManager.remainingNationalDayTime > 0);
		var go = new GameObject("nationalDay");
		// The object stays inactive while fields are assigned, so enabling runs after
		// countdownText is set; enabling clears the stale text.
		go.SetActive(false);
		var button = go.AddComponent<GameSceneNationalDayButton>();
		button.countdownText = go.AddComponent<Text>();
		button.countdownText.text = "old";
		go.SetActive(true);
		Assert.Equal("", button.countdownText.text);
		Frames(1);
		Assert.Equal(inEvent, go.activeSelf);
		// During the event the countdown is written only when under 86400 seconds remain;
		// otherwise the text stays empty.
		Assert.Equal(inEvent && GameManager.remainingNationalDayTime < 86400 ? GameManager.nationalDayCountdownString : "", button.countdownText.text);
	}

	static GameObject SigninDot()
	{
		var button = new GameObject("signin").AddComponent<GameSceneSigninButton>();
		// The button builds its HomeDotHint child during its first frame, so a frame runs before
		// the lookup.
		Frames(1);
		return button.transform.Find("HomeDotHint").gameObject;
	}

	[Fact]
	public void SigninDotClearsAtOnceOnSigninAndADestroyedButtonStopsListening()
	{
		GameManager.Init();
		GameObject dot = SigninDot();
		Assert.True(dot.activeSelf);
		// Signin hides the dot within the same call, without a frame, and moves signinTimes from 0
		// to 1.
		GameManager.Signin();
		Assert.False(dot.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("signinTimes"));
		Assert.False(GameManager.canSignin);
		// Destroy takes effect at the end of the frame. Afterwards the static onSignin delegate is
		// null, so the destroyed button left no handler behind.
		Object.Destroy(dot.transform.parent.gameObject);
		Frames(1);
		Assert.Null(typeof(GameManager).GetField("onSignin", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
	}

	[Theory]
	[InlineData(6, false, true)]
	[InlineData(7, false, false)]
	[InlineData(0, true, false)]
	public void SigninDotNeedsATableRowLeftAndAnOpenDay(int times, bool signedToday, bool shown)
	{
		PlayerPrefs.SetInt("signinTimes", times);
		if (signedToday) PlayerPrefs.SetString("lastSigninDate", DateTime.Now.ToString("yyyy-MM-dd"));
		GameManager.Init();
		Assert.Equal(shown, SigninDot().activeSelf);
	}

	[Fact]
	public void NewyearContinuePanelUsesTheNewYearAdTags()
	{
		// Starts the program for a channel name. The ad calls below then report through log lines
		// that the base class collects.
		Program.Start("android_xiaomi");
		Transform parent = YHUtils.RootCanvas.transform;
		string continued = null, tracked = null;
		GameSceneNewyearContinuePanel.Create(parent, t => continued = t, t => tracked = t);
		Transform panel = parent.Find("GameSceneContinuePanel");
		// The continue button plays the reward video tagged reward_newyear_continue and hands that
		// tag to the first callback. The panel is gone one frame later.
		panel.Find("continueButton").GetComponent<Button>().onClick.Invoke();
		Assert.Contains("[YH] reward video reward_newyear_continue: watched", log);
		Assert.Equal("reward_newyear_continue", continued);
		Frames(1);
		Assert.False(panel);
		GameSceneNewyearContinuePanel.Create(parent, t => continued = t, t => tracked = t);
		// Close shows the interstitial inter_newyear_end and hands its tag to the second callback.
		parent.Find("GameSceneContinuePanel/closeButton").GetComponent<Button>().onClick.Invoke();
		Assert.Contains("[YH] interstitial inter_newyear_end", log);
		Assert.Equal("inter_newyear_end", tracked);
	}

	static StampMapRenderer Stamps(out Camera camera)
	{
		// The renderer publishes a 256 by 2048 stamp map as the global _Global_Stamp_Texture,
		// which the tests read back.
		camera = MainCamera(Vector3.zero);
		return new GameObject("stamps").AddComponent<StampMapRenderer>();
	}

	[Fact]
	public void StampsDrawAtTheirPixelsInTheNextLateUpdateAndTheMapScrolls()
	{
		StampMapRenderer stamps = Stamps(out Camera camera);
		var map = (RenderTexture)Shader.GetGlobalTexture("_Global_Stamp_Texture");
		Assert.Equal((256, 2048), (map.width, map.height));
		// Both stamps queued in one frame are drawn in the next frame. A 20-wide strip from z 0 to
		// 1 gives 8 GL vertices, and a stamp whose ends coincide becomes one Graphics square.
		stamps.AddStamp(Vector3.zero, new Vector3(0f, 0f, 1f), 20, "tyre");
		stamps.AddStamp(new Vector3(3f, 0f, 7f), new Vector3(3f, 0f, 7f), 10, "tyre");
		Frames(1);
		Assert.Equal(8, GL.vertices.Count);
		// The strip's corners reach 10 pixels, half its width, past each end: z 0 maps to 1962.67,
		// and 1972.67 lies 10 beyond.
		Near(118f, 1972.67f, GL.vertices[0]);
		Near(138f, 1935.6f, GL.vertices[7]);
		Graphics.Draw square = Assert.Single(Graphics.draws);
		// Mapping with offset -5 gives x (3 + 7.5) × 256/15 = 179.2 and y (-5 + 120 - 7) ×
		// 2048/120 = 1843.2. The corner is 5 less on each axis for the 10-pixel square.
		Assert.Equal(new Rect(174.2f, 1838.2f, 10f, 10f).ToString(), square.rect.ToString());
		Assert.Equal(("tyre", map, 0), (square.source.name, square.target, square.pass));
		stamps.AddStamp(Vector3.zero, Vector3.one, 20, "tyre");
		Frames(1);
		Assert.Equal(8, GL.vertices.Count);
		// The private pool holds 2 stamps after three were drawn over two frames, so drawn stamps
		// are reused.
		var pool = (IList)typeof(StampMapRenderer).GetField("mStamps", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stamps);
		Assert.Equal(2, pool.Count);
		// The offset is -5 with the camera at z 0. Moving the camera to z 14 scrolls one 8-unit
		// step, to 3.
		Assert.Equal(-5f, Shader.GetGlobalFloat("_Global_Stamp_OffsetZ"));
		camera.transform.position = new Vector3(0f, 0f, 14f);
		Frames(1);
		Assert.Equal(3f, Shader.GetGlobalFloat("_Global_Stamp_OffsetZ"));
	}

	[Theory]
	[InlineData(-7.5f, -5f, 0f, 0f, 2048f)]
	[InlineData(7.5f, 115f, 0f, 256f, 0f)]
	[InlineData(0f, 63f, 13.5f, 128f, 1024f)]
	public void StampLandsOnItsPixel(float x, float z, float cameraZ, float px, float py)
	{
		StampMapRenderer stamps = Stamps(out Camera camera);
		camera.transform.position = new Vector3(0f, 0f, cameraZ);
		Frames(1);
		stamps.AddStamp(new Vector3(x, 0f, z), new Vector3(x, 0f, z), 2, "tyre");
		Frames(1);
		Near(px, py, Assert.Single(Graphics.draws).rect.center);
	}

	[Fact]
	public void MapScrollsOneStepOfEightUnitsOnlyPastEightUnits()
	{
		StampMapRenderer stamps = Stamps(out Camera camera);
		var map = (RenderTexture)Shader.GetGlobalTexture("_Global_Stamp_Texture");
		camera.transform.position = new Vector3(0f, 0f, 13f);
		Frames(1);
		// At camera z 13 the map does not scroll, so nothing is drawn.
		Assert.Empty(Graphics.draws);
		camera.transform.position = new Vector3(0f, 0f, 28f);
		Frames(1);
		Assert.Equal(3f, Shader.GetGlobalFloat("_Global_Stamp_OffsetZ"));
		Assert.Equal(3, Graphics.draws.Count);
		// A scroll is three draws. Pass 2 copies the map into a temporary texture, pass 1 clears a
		// band of the map, and pass 2 draws the copy back shifted up by that band.
		Graphics.Draw copy = Graphics.draws[0], clear = Graphics.draws[1], shift = Graphics.draws[2];
		Assert.Equal(((Texture)map, 2, clear.source), (copy.source, copy.pass, (Texture)copy.target));
		Assert.Equal((1, map, 2, map), (clear.pass, clear.target, shift.pass, shift.target));
		// The band is one 8-unit step of the 120-unit map: 2048 × 8 / 120 ≈ 136.5 pixels.
		Assert.Equal(2048f * 8f / 120f, clear.rect.height, 3);
		Assert.Equal(new Rect(0f, clear.rect.height, 256f, 2048f).ToString(), shift.rect.ToString());
		Frames(1);
		// One step per frame: the offset moves from 3 to 11 on the next frame, then stays with the
		// camera still at 28.
		Assert.Equal(11f, Shader.GetGlobalFloat("_Global_Stamp_OffsetZ"));
		Frames(1);
		Assert.Equal(11f, Shader.GetGlobalFloat("_Global_Stamp_OffsetZ"));
	}
}
