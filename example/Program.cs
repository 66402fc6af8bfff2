// The host's part: builds the scene in code, wired as the Unity scene wires it, and runs the player loop.
// Each line of standard input is "OBJECT METHOD [ARG]" (SendMessage) or "Escape" (the back key for one frame).
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Every object is created and every field is set before PlayerLoop.Start, so the Awake and
	/// Start methods it sends already see the full wiring.
	/// </summary>
	public static void BuildScene()
	{
		new GameObject("EventSystem").AddComponent<EventSystem>();
		GameObject findScene = new GameObject("FindSceneButton");
		findScene.AddComponent<Animator>();
		GameObject sceneInfo = new GameObject("SceneInfoButton");
		GameObject record = new GameObject("RecordButton");
		record.AddComponent<Animator>();
		GameObject player = new GameObject("AnimationPlayer");
		player.AddComponent<Renderer>();
		player.AddComponent<AnimaPlayer>();

		mainUI ui = new GameObject("MainUI").AddComponent<mainUI>();
		ui.findSceneButton = findScene;
		ui.sceneInfoButton = sceneInfo.AddComponent<Button>();
		ui.sceneInfoGameObject = sceneInfo;
		ui.recordButton = record.AddComponent<Button>();
		ui.recordGameObject = record;
		ui.progressContainer = new GameObject("ProgressContainer");
		ui.progressBar = new GameObject("ProgressBar");
		ui.progressBar.AddComponent<RectTransform>();

		sceneController scene = new GameObject("SceneController").AddComponent<sceneController>();
		scene.sceneInfoButton = ui.sceneInfoButton;
		// The FindSceneButton object gets its Button only here, so mainUI holds the GameObject
		// while sceneController holds this Button.
		scene.findSceneButton = findScene.AddComponent<Button>();
		scene.recordButton = ui.recordButton;
		scene.animationPlayer = player;
		scene.mainUI = ui.gameObject;
		scene.dlContainer = new GameObject("DownloadContainer");
		scene.dlProgressBar = new GameObject("DownloadBar");
		scene.dlProgressBar.AddComponent<RectTransform>();
		PlayerLoop.Start();
	}

	public static void Send(string line)
	{
		// The limit of three parts lets the argument keep its spaces: "SceneController
		// trackableFound cat" gives object SceneController, method trackableFound and argument
		// cat.
		string[] words = line.Split(' ', 3);
		// Escape only sets the key state, and PlayerLoop.Frame clears it after Update, so it lasts
		// one frame. A line naming no existing object is dropped by ?.
		if (words[0] == "Escape") Input.keyDown = KeyCode.Escape;
		else GameObject.Find(words[0])?.SendMessage(words[1], words.Length > 2 ? words[2] : null);
	}

	public static void Main()
	{
		// ReadLine blocks, so a background task fills this queue and marks it complete at the end
		// of input, and the loop below never waits for a line.
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Task.Run(() => { for (string line; (line = System.Console.ReadLine()) != null;) lines.Add(line); lines.CompleteAdding(); });
		BuildScene();
		Stopwatch clock = Stopwatch.StartNew();
		// Ends on Application.Quit, or once input has closed and every queued line has been taken;
		// at most one line is handled per frame.
		while (!Application.quitRequested && !lines.IsCompleted)
		{
			if (lines.TryTake(out string line)) Send(line);
			// Frame time is the real time since the scene was built, so WaitForSeconds and
			// deltaTime follow the wall clock.
			PlayerLoop.Frame((float)clock.Elapsed.TotalSeconds);
			// About 20 ms per frame, so roughly 50 frames a second, less however long the frame
			// itself takes.
			Thread.Sleep(20);
		}
	}
}
