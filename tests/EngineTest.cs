/*
 * Base class for the engine tests. xUnit builds one instance per test, so the constructor resets
 * engine and game statics before each test. Parallel runs are off because that state is shared.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a reset engine and a game that has not yet read its config.
public abstract class EngineTest : IDisposable
{
	protected readonly List<string> log = new List<string>();

	protected EngineTest()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
		typeof(ConfigManager).GetField("sInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		typeof(ConfigManager).GetField("onLanguageConvert", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		ArabicSupport.ArabicFixer.needFix = false;
		GameManager.needRealNameVerified = false;
		Application.logMessageReceived += (text, stack, type) => log.Add(text);
	}

	public void Dispose() => EngineLoop.Reset();

	protected static void RunUntil(Func<bool> done, float seconds = 10f)
	{
		// Steps 1/60 s frames until done holds or the budget ends, so 10 seconds is at most 600
		// frames. Timing out does not fail the test.
		for (float t = 0f; t < seconds && !done(); t += 1f / 60f) EngineLoop.Frame(1f / 60f);
	}
}
