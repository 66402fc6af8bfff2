/*
 * Drives the record button and scene UI. While the button is held, Update counts time, starts
 * recording after 0.4 s, fills a progress bar and ends the hold at maxRecordTime. On frames when
 * it is not held, Update starts StopRecording, which acts only while isRecording is set: it stops
 * the activity and Everyplay recordings, blocks input, and asks the activity to preview a found
 * video. resetUI shows or hides controls from currentTrackable, which trackableFound and
 * trackableLost set, and leaves them alone during recording.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;

[Serializable]
public class mainUI : MonoBehaviour
{
	public bool isRecording;
	public bool recordBtnDown;
	/// <summary>
	/// Seconds the button has been held. It resets on press and after a recording stops.
	/// </summary>
	public float recordTime;
	
	public GameObject findSceneButton;
	public Button sceneInfoButton;
	public GameObject sceneInfoGameObject;
	public Button recordButton;
	public GameObject recordGameObject;
	public GameObject progressContainer;
	public GameObject progressBar;
	public float maxRecordTime;
	public EventSystem eventSystem;
	private RectTransform barRect;
	
	private bool useReplayKit;
	private string currentTrackable;
	
	public mainUI()
	{
		maxRecordTime = 11.4f;
		useReplayKit = true;
		currentTrackable = string.Empty;
	}
	
	public virtual void Awake()
	{
		recordGameObject.SetActive(false);
		sceneInfoGameObject.SetActive(false);
		progressContainer.SetActive(false);
		eventSystem = EventSystem.current;
	}
	
	public virtual void Start()
	{
		barRect = (RectTransform)progressBar.GetComponent(typeof(RectTransform));
	}
	
	public virtual void Update()
	{
		if (recordBtnDown)
		{
			recordTime += Time.deltaTime;
			// A hold shorter than 0.4 s never starts recording. StartRecording's own guard keeps
			// later frames from starting it again.
			if (recordTime > 0.4f)
			{
				StartRecording();
			}
			// Clearing the hold here lets the else branch stop the recording on the next frame.
			if (recordTime > maxRecordTime)
			{
				recordBtnDown = false;
			}
			// The bar width is the held fraction of maxRecordTime, so 5.7 s of 11.4 s gives a
			// scale of 0.5.
			barRect.localScale = new Vector3((recordTime / maxRecordTime), 1, 1);
		}
		else
		{
			// Runs on every frame the button is not held, and the coroutine returns at once unless
			// isRecording is true.
			StartCoroutine(StopRecording());
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
	
	public virtual void trackableFound(string trackableName)
	{
		currentTrackable = trackableName;
		resetUI();
	}
	
	public virtual void trackableLost()
	{
		currentTrackable = string.Empty;
		resetUI();
	}
	
	public virtual void recordButtonDown()
	{
		Debug.Log("recordButtonDown");
		recordBtnDown = true;
		recordTime = 0;
		((Animator)findSceneButton.GetComponent(typeof(Animator))).SetBool("error", false);
		((Animator)findSceneButton.GetComponent(typeof(Animator))).SetBool("hashtag", true);
		sceneInfoButton.interactable = false;
		recordButton.interactable = false;
		progressContainer.SetActive(true);
		// The Android activity starts its own recording on press, before the 0.4 s threshold is
		// reached.
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call("startRecord");
	}
	
	public virtual void recordButtonUp()
	{
		Debug.Log("recordButtonUp");
		// If the button is released before StartRecording ran, the activity recording is stopped
		// here, because StopRecording will see isRecording false and skip it.
		if (recordBtnDown && !isRecording)
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("stopRecord");
		}
		recordBtnDown = false;
		// Holds under one second show the error animation for two seconds.
		if (recordTime < 1)
		{
			StartCoroutine(displayError(2));
		}
		progressContainer.SetActive(false);
		resetUI();
	}
	
	public virtual IEnumerator displayError(int seconds)
	{
		((Animator)findSceneButton.GetComponent(typeof(Animator))).SetBool("error", true);
		yield return new WaitForSeconds(seconds);
		((Animator)findSceneButton.GetComponent(typeof(Animator))).SetBool("error", false);
	}
	
	public virtual void StartRecording()
	{
		if (!isRecording)
		{
			isRecording = true;
			if (Everyplay.IsSupported())
			{
				Everyplay.StartRecording();
			}
			else
			{
				print("ERROR: Everyplay is not supported on this device");
			}
		}
	}
	
	public virtual IEnumerator StopRecording()
	{
		float blockUiTime = 1.5f;
		if (isRecording)
		{
			isRecording = false;
			print("STOP recording");
			// The cast truncates 1.5 to 1, so the UI is blocked for one second.
			StartCoroutine(blockUI((int)blockUiTime));
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("stopRecord");
			if (Everyplay.IsSupported())
			{
				Everyplay.StopRecording();
				// Waits half a second after stopping before looking for the video file.
				yield return new WaitForSeconds(0.5f);
				previewVideo();
			}
			else
			{
				print("ERROR: Everyplay is not supported on this device");
			}
			recordTime = 0;
			progressContainer.SetActive(false);
			resetUI();
		}
	}
	
	public virtual IEnumerator blockUI(int seconds)
	{
		eventSystem.enabled = false;
		Input.ResetInputAxes();
		yield return new WaitForSeconds(seconds);
		eventSystem.enabled = true;
		Input.ResetInputAxes();
	}
	
	public virtual void resetUI()
	{
		// While recording, the controls are left as they are.
		if (!isRecording)
		{
			if (currentTrackable != string.Empty)
			{
				recordGameObject.SetActive(true);
				recordButton.interactable = true;
				sceneInfoButton.interactable = true;
				sceneInfoGameObject.SetActive(true);
				((Animator)recordGameObject.GetComponent(typeof(Animator))).SetTrigger("Normal");
				((Animator)findSceneButton.GetComponent(typeof(Animator))).SetBool("hashtag", true);
			}
			else
			{
				sceneInfoButton.interactable = false;
				recordGameObject.SetActive(false);
				((Animator)findSceneButton.GetComponent(typeof(Animator))).SetBool("hashtag", false);
			}
		}
	}
	
	public virtual void previewVideo()
	{
		string file = GetVideoPath();
		Debug.Log("VIDEO PATH: " + file);
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call("previewVideo", file);
	}
	
	public virtual string GetVideoPath()
	{
		string startPath = new DirectoryInfo(Application.temporaryCachePath).FullName;
		string path = startPath + "/sessions";
		// Searches every subfolder of sessions under the temporary cache. If that folder is
		// absent, GetFiles throws.
		FileInfo[] files = new DirectoryInfo(path).GetFiles("*.mp4", SearchOption.AllDirectories);
		string filePath = string.Empty;
		for (int i = 0; i < files.Length; i += 1)
		{
			filePath = "file://" + files[i].FullName;
			break;
		}
		return filePath;
	}
}
