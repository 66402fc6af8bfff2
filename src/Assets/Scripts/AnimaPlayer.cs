/*
 * Plays a frame animation by swapping this object's renderer texture from the frames held by the
 * shared AssetHandler. playAnimation loads a named sequence and shows the renderer if frames
 * exist, and stopAnimation hides it.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class AnimaPlayer : MonoBehaviour
{
	public float framesPerSecond;
	public bool playing;
	
	private string playingAnimaName;
	private Renderer rend;
	
	public AnimaPlayer()
	{
		framesPerSecond = 25.0f;
		playingAnimaName = string.Empty;
	}
	
	public virtual void Awake()
	{
		rend = (Renderer)GetComponent(typeof(Renderer));
	}
	
	public virtual void Start()
	{
		rend.enabled = false;
	}
	
	public virtual void Update()
	{
		UnityScript.Lang.Array frames = AssetHandler.GetInstance().frames;
		if (playing && frames.length > 0)
		{
			// The frame index follows global time, not the moment play began: at 25 fps and
			// Time.time 2.0 it is 50, wrapped by the frame count.
			rend.material.mainTexture = (Texture)frames[(int)(Time.time * framesPerSecond) % frames.length];
		}
	}
	
	public virtual void playAnimation(object animationName)
	{
		Debug.Log("play " + animationName);
		AssetHandler handler = AssetHandler.GetInstance();
		object loadName = animationName;
		if (!(animationName is string))
		{
			loadName = RuntimeServices.Coerce(loadName, typeof(string));
		}
		if (handler.LoadAnimation((string)loadName, 374))
		{
			rend.enabled = true;
		}
		playingAnimaName = (string)loadName;
		playing = true;
	}
	
	public virtual void stopAnimation()
	{
		playing = false;
		rend.enabled = false;
	}
}
