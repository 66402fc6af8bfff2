/*
 * A lazily created singleton that holds the downloaded asset bundle and the frames of one loaded
 * animation. LoadAnimation reloads only when the name changes, and it unloads the old frames
 * first.
 */
using System;
using UnityEngine;

[Serializable]
public class AssetHandler
{
	private static AssetHandler Instance;
	
	public AssetBundle assetBundle;
	public UnityScript.Lang.Array frames;
	public string loadedAnimation;
	
	private AssetHandler()
	{
		frames = new UnityScript.Lang.Array();
		loadedAnimation = string.Empty;
		Debug.Log("INIT AssetHandler");
	}
	
	public static AssetHandler GetInstance()
	{
		if (Instance == null)
		{
			Instance = new AssetHandler();
		}
		return Instance;
	}
	
	public virtual void UnloadAllAssets()
	{
		for (int i = 0; i < frames.length; i++)
		{
			Resources.UnloadAsset((UnityEngine.Object)frames[i]);
		}
		frames.Clear();
	}
	
	/// <summary>
	/// Needs assetBundle set beforehand. A repeat call with the loaded name skips loading and only
	/// reports whether frames exist.
	/// </summary>
	public virtual bool LoadAnimation(string animationName, int frameCount)
	{
		if (animationName != loadedAnimation)
		{
			UnloadAllAssets();
			loadedAnimation = animationName;
			for (int i = 0; i < frameCount; i++)
			{
				// Frames are named name_0, name_1 and so on, and loading stops at the first
				// missing index or at frameCount.
				UnityEngine.Object frame = assetBundle.LoadAsset(animationName + "_" + i);
				if (frame == null)
				{
					break;
				}
				frames.Add(frame);
			}
		}
		return frames.length > 0;
	}
}
