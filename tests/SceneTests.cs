/*
 * Xunit tests that drive the example's scene through Program.Send and PlayerLoop.Frame, and judge
 * it by the captured console output and by object state. A static constructor starts one local
 * HTTP server for the whole class. Each instance constructor resets the shared static state
 * (GameObject.all, the running coroutines, AssetHandler's instance) and rebuilds the scene, so
 * every test begins with a fresh Awake and Start. Run advances simulated time only, while RunUntil
 * also sleeps real time so the background download can make progress. Because the scene, the
 * console and the environment are process-wide, the tests rely on running one at a time, as xunit
 * does for tests of one class.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Each test builds the example's scene, sends it lines as the program does and steps frames in simulated time.
// The bundle comes from a server on this machine that sends it in two halves, so the download bar can be seen.
public class SceneTests
{
	const string Server = "http://127.0.0.1:18642";
	/// <summary>
	/// Four folders up from the build output; a request's path is appended as it is, so the URL
	/// path /x is served from stubs/server/x.
	/// </summary>
	static readonly string Root = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/server");
	readonly StringWriter output = new StringWriter();

	static SceneTests()
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(Server + "/");
		listener.Start();
		Task.Run(async () =>
		{
			while (true)
			{
				HttpListenerContext context = await listener.GetContextAsync();
				byte[] data = File.ReadAllBytes(Root + context.Request.Url.AbsolutePath);
				context.Response.ContentLength64 = data.Length;
				// For example, 1001 bytes go out as 500, a flush, a 300 ms pause, then 501. With
				// Content-Length set, the WWW stub reports a progress of about 0.5 during the
				// pause.
				await context.Response.OutputStream.WriteAsync(data, 0, data.Length / 2);
				await context.Response.OutputStream.FlushAsync();
				await Task.Delay(300);
				await context.Response.OutputStream.WriteAsync(data, data.Length / 2, data.Length - data.Length / 2);
				context.Response.Close();
			}
		});
	}

	public SceneTests()
	{
		// Console.SetOut is process-wide, so the Debug.Log and activity lines of the scene all
		// land in this test's writer.
		Console.SetOut(output);
		GameObject.all.Clear();
		Coroutine.running.Clear();
		// The non-public static field Instance of AssetHandler is set to null, so no instance from
		// an earlier test carries over.
		typeof(AssetHandler).GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// Set before BuildScene, so the bundle URL's scheme and host are replaced by the local
		// server from the scene's first frame on.
		Environment.SetEnvironmentVariable("WWW_BASE", Server);
		Program.BuildScene();
	}

	string Output => output.ToString();
	Renderer AnimationRenderer => (Renderer)GameObject.Find("AnimationPlayer").GetComponent(typeof(Renderer));
	Animator FindSceneAnimator => (Animator)GameObject.Find("FindSceneButton").GetComponent(typeof(Animator));

	void Run(float seconds)
	{
		// Frames are 0.02 s apart in simulated time; from Time.time 0, Run(0.1f) gives frames at
		// 0.02 up to about 0.1, five or six depending on float rounding.
		for (float end = Time.time + seconds; Time.time < end;) PlayerLoop.Frame(Time.time + 0.02f);
	}

	bool RunUntil(Func<bool> done)
	{
		// At most 1000 rounds of a 10 ms real sleep plus one simulated frame, so at least 10 s of
		// real time. The final check is returned instead of thrown, and the caller asserts it.
		for (int i = 0; i < 1000 && !done(); i++)
		{
			Thread.Sleep(10);
			Run(0.02f);
		}
		return done();
	}

	void WaitForBundle() => Assert.True(RunUntil(() => Output.Contains("Animation bundle successfully loaded")));

	[Fact]
	public void StartDownloadsTheBundleAndPlaysATrackableFoundBefore()
	{
		GameObject bar = GameObject.Find("DownloadContainer");
		Program.Send("SceneController trackableFound cat");
		// A trackable found before the bundle arrives is not played at once; the test expects it
		// to play only after loading.
		Assert.DoesNotContain("play cat", Output);
		Assert.True(RunUntil(() => bar.activeSelf));
		WaitForBundle();
		Assert.False(bar.activeSelf);
		Assert.NotNull(AssetHandler.GetInstance().assetBundle);
		Assert.Contains("activity.unityReady()", Output);
		Assert.Contains("play cat", Output);
	}

	[Fact]
	public void NoBundleIsReportedAndNothingPlays()
	{
		// Redirects the download to an address where it is expected to fail, so the bundle stays
		// null.
		Environment.SetEnvironmentVariable("WWW_BASE", "http://127.0.0.1:9");
		Assert.True(RunUntil(() => Output.Contains("ERROR: Animation Bundle is null!")));
		Program.Send("SceneController trackableFound cat");
		Run(0.1f);
		Assert.Contains("activity.trackableFound(cat)", Output);
		Assert.DoesNotContain("play cat", Output);
		Assert.False(AnimationRenderer.enabled);
	}

	[Fact]
	public void TrackableFoundShowsTheUIAndPlaysItsFramesAtFramesPerSecond()
	{
		WaitForBundle();
		Program.Send("SceneController trackableFound cat");
		Assert.True(AnimationRenderer.enabled);
		Assert.True(GameObject.Find("RecordButton").activeSelf);
		Assert.True(GameObject.Find("SceneInfoButton").activeSelf);
		// Starting just past a whole second, the texture is expected to change after 0.04 s and to
		// come back to the first one after 0.16 s, so the frame cycle wraps in between.
		float start = (float)Math.Ceiling(Time.time) + 0.01f;
		PlayerLoop.Frame(start);
		string first = AnimationRenderer.material.mainTexture.name;
		PlayerLoop.Frame(start + 0.04f);
		Assert.NotEqual(first, AnimationRenderer.material.mainTexture.name);
		PlayerLoop.Frame(start + 0.16f);
		Assert.Equal(first, AnimationRenderer.material.mainTexture.name);
		Assert.StartsWith("cat_", first);

		Program.Send("SceneController trackableFound dog");
		Run(0.02f);
		Assert.StartsWith("dog_", AnimationRenderer.material.mainTexture.name);
		// After the switch, every entry in frames must come from the new animation, not just the
		// texture on screen.
		Assert.All(AssetHandler.GetInstance().frames, frame => Assert.StartsWith("dog_", ((Texture)frame).name));
	}

	[Fact]
	public void TrackableLostHidesAndAnAnimationTheBundleLacksStaysHidden()
	{
		WaitForBundle();
		Program.Send("SceneController trackableFound cat");
		Program.Send("SceneController trackableLost");
		Run(0.1f);
		Assert.False(AnimationRenderer.enabled);
		Assert.False(GameObject.Find("RecordButton").activeSelf);
		Assert.False(((AnimaPlayer)GameObject.Find("AnimationPlayer").GetComponent(typeof(AnimaPlayer))).playing);

		Program.Send("SceneController trackableFound cow");
		Run(0.1f);
		Assert.Contains("play cow", Output);
		// cow is not in the bundle: play is still logged, but the renderer stays disabled.
		Assert.False(AnimationRenderer.enabled);
	}

	[Fact]
	public void FindSceneOnlyWithoutATrackable()
	{
		Program.Send("SceneController trackableFound cat");
		Program.Send("SceneController findSceneClick");
		Assert.DoesNotContain("activity.findScene()", Output);
		Program.Send("SceneController trackableLost");
		Program.Send("SceneController findSceneClick");
		Assert.Contains("activity.findScene()", Output);
	}

	[Fact]
	public void SceneInfoOnlyWithATrackable()
	{
		Program.Send("SceneController sceneInfoClick");
		Assert.DoesNotContain("activity.sceneInfo", Output);
		Program.Send("SceneController trackableFound cat");
		Program.Send("SceneController sceneInfoClick");
		Assert.Contains("activity.sceneInfo(cat)", Output);
	}

	[Fact]
	public void RecordHeldTwoSecondsPreviewsTheClip()
	{
		RectTransform bar = (RectTransform)GameObject.Find("ProgressBar").GetComponent(typeof(RectTransform));
		Program.Send("MainUI recordButtonDown");
		Run(2);
		Assert.Contains("activity.startRecord()", Output);
		// After 2 s of holding, the bar is expected at between 0.15 and 0.2 of its full width.
		Assert.InRange(bar.localScale.x, 0.15f, 0.2f);
		Program.Send("MainUI recordButtonUp");
		Run(1);
		Assert.Matches("(?s)activity.stopRecord.*VIDEO PATH: file://", Output);
		// The path is taken from the previewVideo line; the Everyplay stub has created the .mp4
		// there.
		string path = Regex.Match(Output, "activity.previewVideo\\(file://(.*\\.mp4)\\)").Groups[1].Value;
		Assert.True(File.Exists(path));
		Assert.False(FindSceneAnimator.GetBool("error"));
	}

	[Fact]
	public void AShortPressShowsTheErrorAndALongOneStopsByItself()
	{
		Program.Send("MainUI recordButtonDown");
		Run(0.2f);
		Program.Send("MainUI recordButtonUp");
		Run(0.1f);
		// A press of 0.2 s raises the error flag, and the test expects it to clear within 2 s
		// without a STOP, though recording did start and stop.
		Assert.True(FindSceneAnimator.GetBool("error"));
		Run(2);
		Assert.False(FindSceneAnimator.GetBool("error"));
		Assert.DoesNotContain("STOP recording", Output);
		Assert.Matches("(?s)startRecord.*stopRecord", Output);

		Program.Send("MainUI recordButtonDown");
		// Held for 12 s with no release, recording is expected to stop by itself.
		Run(12);
		Assert.Contains("STOP recording", Output);
		Assert.Contains("activity.previewVideo(file://", Output);
	}

	[Fact]
	public void EscapeQuits()
	{
		// quitRequested is static and would survive from an earlier test, so it is reset first.
		Application.quitRequested = false;
		Run(0.1f);
		Assert.False(Application.quitRequested);
		Program.Send("Escape");
		// The Escape key state is cleared only at the end of a frame, so one frame is enough for
		// Update to see it.
		Run(0.02f);
		Assert.True(Application.quitRequested);
	}
}
