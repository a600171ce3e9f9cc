// Stand-in for the NGUI UI library (UITweener): base of the tweens; moves a factor 0..1 each frame.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	// Sent callWhenFinished as a message when a Once tween ends.
	[System.NonSerialized] public GameObject eventReceiver;
	public string callWhenFinished;

	bool mForward = true;
	bool mStarted;
	float mDelayLeft;
	float mFactor;
	int mPlays;

	public AnimationOrTween.Direction direction
	{
		get { return mForward ? AnimationOrTween.Direction.Forward : AnimationOrTween.Direction.Reverse; }
	}

	// The frame's time without Time.timeScale (the stand-in engine's frame step).
	public static float UnscaledDeltaTime()
	{
		return Time.unscaledDeltaTime;
	}

	void Update()
	{
		float delta = ignoreTimeScale ? UnscaledDeltaTime() : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			return;
		}

		float step = (duration > 0f) ? delta / duration : 1f;
		mFactor += mForward ? step : -step;

		if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mForward = false;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mForward = true;
			}
		}

		if (style == Style.Once && (duration <= 0f || (mForward ? mFactor >= 1f : mFactor <= 0f)))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);

			// Stops unless a finished callback played it again.
			int plays = mPlays;
			EventDelegate.Execute(onFinished);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
			if (plays == mPlays) enabled = false;
		}
		else Sample(mFactor, false);
	}

	void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		const float pi = 3.14159265f;
		switch (method)
		{
			case Method.EaseIn: val = 1f - (float)System.Math.Sin(0.5f * pi * (1f - val)); break;
			case Method.EaseOut: val = (float)System.Math.Sin(0.5f * pi * val); break;
			case Method.EaseInOut: val = val - (float)System.Math.Sin(val * 2f * pi) / (2f * pi); break;
			case Method.BounceIn: val = 1f - Bounce(1f - val); break;
			case Method.BounceOut: val = Bounce(val); break;
		}
		OnUpdate(val, isFinished);
	}

	// Falls to 1 and bounces three times, smaller each time.
	static float Bounce(float t)
	{
		const float k = 7.5625f;
		if (t < 1f / 2.75f) return k * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return k * t * t + 0.984375f;
	}

	// Sets the tweened value for the eased factor.
	protected abstract void OnUpdate(float factor, bool isFinished);

	public void AddOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Add(onFinished, del);
	}

	// Runs from where it stands toward the end (forward) or the start (reverse).
	public void Play(bool forward = true)
	{
		mForward = forward;
		++mPlays;
		enabled = true;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	// Back to the start of the current direction, with the delay waited again; does not play.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mForward ? 0f : 1f;
		Sample(mFactor, false);
	}

	// Overridden by the game's own tweens; nothing calls them here.
	public virtual void SetStartToCurrentValue() { }
	public virtual void SetEndToCurrentValue() { }
}
