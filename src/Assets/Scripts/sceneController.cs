/*
 * Links tracking events, the Android host activity and the other UI components. Start waits for
 * the end of a frame, tells the activity Unity is ready, then downloads the animation bundle
 * through the cache while Update shows its progress. trackableFound and trackableLost reach mainUI
 * and the animation player only once the bundle is set. DownloadAssetBundle replays a target that
 * was found during the download. The button handlers call activity methods depending on whether a
 * target is tracked.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class sceneController : MonoBehaviour
{
	public string trackableName;
	public Button sceneInfoButton;
	public Button findSceneButton;
	public Button recordButton;
	public GameObject animationPlayer;
	public GameObject mainUI;
	public GameObject dlContainer;
	public GameObject dlProgressBar;
	
	/// <summary>
	/// Set by DownloadBundle, and Update reads it to size the progress bar.
	/// </summary>
	private WWW download;
	private RectTransform barRect;
	
	public sceneController()
	{
		trackableName = string.Empty;
	}
	
	public virtual void Awake()
	{
		dlContainer.SetActive(false);
	}
	
	public virtual IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call("unityReady");
		barRect = (RectTransform)dlProgressBar.GetComponent(typeof(RectTransform));
		StartCoroutine(DownloadAssetBundle());
	}
	
	public virtual void Update()
	{
		if (download != null && !download.isDone)
		{
			// The bar stays hidden until some progress is reported.
			if (download.progress > 0)
			{
				dlContainer.SetActive(true);
				barRect.localScale = new Vector3(download.progress, 1, 1);
			}
		}
	}
	
	public virtual void trackableFound(string trackableName)
	{
		this.trackableName = trackableName;
		// Before the bundle arrives, only the name is stored and reported, and DownloadAssetBundle
		// calls this again once loading succeeds.
		if (AssetHandler.GetInstance().assetBundle != null)
		{
			mainUI.SendMessage("trackableFound", this.trackableName);
			animationPlayer.SendMessage("playAnimation", this.trackableName);
		}
		// The activity is told of every found target, whether or not the bundle is ready.
		GAtrack(this.trackableName);
	}
	
	public virtual void trackableLost()
	{
		trackableName = string.Empty;
		if (AssetHandler.GetInstance().assetBundle != null)
		{
			mainUI.SendMessage("trackableLost");
			animationPlayer.SendMessage("stopAnimation");
		}
	}
	
	public virtual void findSceneClick()
	{
		if (trackableName == string.Empty)
		{
			print("find scene button clicked");
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("findScene");
		}
	}
	
	public virtual void sceneInfoClick()
	{
		if (trackableName != string.Empty)
		{
			print("scene info button clicked");
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("sceneInfo", trackableName);
		}
	}
	
	public virtual void GAtrack(object trackable)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call("trackableFound", trackable);
	}
	
	public virtual IEnumerator DownloadAssetBundle()
	{
		yield return StartCoroutine(DownloadBundle());
		dlContainer.SetActive(false);
		// A failed download leaves the bundle null, so later tracking events are not forwarded to
		// the UI or the player.
		AssetHandler.GetInstance().assetBundle = download.assetBundle;
		if (AssetHandler.GetInstance().assetBundle != null)
		{
			Debug.Log("Animation bundle successfully loaded");
			if (trackableName != string.Empty)
			{
				trackableFound(trackableName);
			}
		}
		else
		{
			Debug.Log("ERROR: Animation Bundle is null!");
		}
	}
	
	public virtual IEnumerator DownloadBundle()
	{
		string url = "https://bundles.example/api/bundles/animabundle.android";
		// With version 0, a bundle already cached under this URL at version 0 is reused instead of
		// downloaded again.
		download = WWW.LoadFromCacheOrDownload(url, 0);
		// Yielding each frame keeps Update able to read the request's progress until it finishes.
		while (!download.isDone)
		{
			yield return null;
		}
		yield return download;
	}
}
