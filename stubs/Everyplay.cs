// Stand-in for the Everyplay recorder (it needs a renderer and a device): a recording leaves one session folder
// under Application.temporaryCachePath/sessions holding a blank placeholder .mp4; older sessions are dropped.
using System;
using System.IO;
using UnityEngine;

public static class Everyplay
{
	/// <summary>
	/// This is always true here, while Everyplay checks the device.
	/// </summary>
	public static bool IsSupported() => true;
	public static void StartRecording() { }

	public static void StopRecording()
	{
		string sessions = Path.Combine(Application.temporaryCachePath, "sessions");
		if (Directory.Exists(sessions)) Directory.Delete(sessions, true);
		File.Create(Path.Combine(Directory.CreateDirectory(Path.Combine(sessions, DateTime.Now.Ticks.ToString())).FullName, "screen.mp4")).Dispose();
	}
}
