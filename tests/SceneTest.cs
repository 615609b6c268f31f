using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in holds static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's scene with its own PlayerPrefs file and reads what the game prints.
public abstract class SceneTest : IDisposable
{
	readonly TextWriter console = Console.Out;
	protected readonly StringWriter output = new StringWriter();
	protected Scene scene;
	protected static Game game => Game.instance;

	protected SceneTest()
	{
		CultureInfo.CurrentUICulture = new CultureInfo("en-US");
		PlayerPrefs.path = Path.GetTempFileName();
		Preferences.soundEnabled.Value = true;
		Preferences.vibrationEnabled.Value = true;
		Console.SetOut(output);
	}

	protected void Start() => scene = Scene.Build();

	// The player's commands; gives what they printed.
	protected string Run(params string[] commands)
	{
		output.GetStringBuilder().Clear();
		foreach (var c in commands) scene.Do(c);
		return output.ToString();
	}

	protected void Enter(int guitar, int mode) =>
		Run("click Play", "wait 0.5", "click Guitar" + guitar, "click Mode" + mode, "click Apply", "wait 1");

	protected static Image GuitarImage(int i) => game.ui.guitarBtnList[i].gameObject.Child("Case").Child("Guitar").GetComponent<Image>();

	protected static GameObject Lock(Button[] column, int i) => column[i].gameObject.Child("LockButton");

	public void Dispose()
	{
		Console.SetOut(console);
		File.Delete(PlayerPrefs.path);
	}
}
