/*
 * Builds NGUI scale, rotation and position tweens on game objects at run time. The piano effect
 * pops a shuffled group up and down one after another. The ping-pong scales one object out and
 * back. A coroutine loops a squash, tilt and hop. Every tween is added as a new component and is
 * not removed here, so repeated calls stack more tweens on the same object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JuneFX {
	
	public static void PianoEffect(List<GameObject> objects,float initialScale, float midScale, float endScale, float duration,float delay, System.Action<TweenScale> callback)
	{
		int iCount = 0;


		List<TweenScale> Scales = new List<TweenScale>();

		// Shuffling a copy of the list makes the order of the pops random while the caller's list
		// stays as it is.
		foreach (GameObject go in Util.Shuffle<GameObject>(objects.ToArray()))
		{
			go.transform.localScale	= new Vector3(initialScale,initialScale,initialScale);
			
			TweenScale scaleUp = go.AddComponent<TweenScale>();
			 
			scaleUp.method			= UITweener.Method.EaseInOut;
			scaleUp.from			= new Vector3(initialScale,initialScale,initialScale);
			scaleUp.to			= new Vector3(midScale,midScale,midScale);
			scaleUp.duration 		= duration * 0.8f;
			// Objects are staggered by their place in the shuffled order: with delay 0.1, the
			// third object (iCount 2) starts its rise at 0.2 s.
			scaleUp.delay 		= delay * iCount;

			Scales.Add(scaleUp);

			// The callback fires once per finished tween, so twice for each object, and it
			// receives the tween that ended.
			scaleUp.AddOnFinished(new EventDelegate.Callback(delegate{
				callback(scaleUp);
			}));

			TweenScale scaleDown = go.AddComponent<TweenScale>();
			
			scaleDown.method		= UITweener.Method.EaseInOut;
			scaleDown.from			= new Vector3(midScale,midScale,midScale);
			scaleDown.to			= new Vector3(endScale,endScale,endScale);
			scaleDown.duration 		= duration * 0.2f;		
			// The fall starts when the rise ends: with duration 1 and delay 0.1, the third object
			// rises from 0.2 to 1.0 s and falls from 1.0 to 1.2 s.
			scaleDown.delay 		= duration * 0.8f + delay * iCount;

			Scales.Add(scaleDown);

			scaleDown.AddOnFinished(new EventDelegate.Callback(delegate{
				callback(scaleDown);
			}));

			iCount	++;
		}

		// All tweens are built before any is played, so the stagger comes from their delays.
		PlayScales(Scales);
	}

	public static void PlayScales(List<TweenScale> scales)
	{
		foreach (TweenScale eachScale in scales)
		{
			eachScale.PlayForward();
		}
	}

	/// <summary>
	/// Scales one object from startScale to endScale and back using two EaseIn tweens. Both are
	/// started together, and their delays set the order. The callback runs after each half.
	/// </summary>
	public static void SinglePingPongScale(GameObject go, float startScale, float endScale, float duration, float delay, System.Action<TweenScale> callback)
	{
		TweenScale scaleUp 			= go.AddComponent<TweenScale>();
		scaleUp.from				= new Vector3(startScale, startScale, startScale);
		scaleUp.to	 				= new Vector3(endScale, endScale, endScale);
		scaleUp.method				= UITweener.Method.EaseIn;
		scaleUp.delay				= delay;
		scaleUp.duration				= duration;
		scaleUp.AddOnFinished(new EventDelegate.Callback(delegate{
			callback(scaleUp);
		}));

		TweenScale scaleDown = go.AddComponent<TweenScale>();
		scaleDown.from				= new Vector3(endScale, endScale, endScale);
		scaleDown.to	 				= new Vector3(startScale, startScale, startScale);
		scaleDown.method				= UITweener.Method.EaseIn;
		scaleDown.delay				= duration;
		scaleDown.duration				= duration;
		scaleDown.AddOnFinished(new EventDelegate.Callback(delegate{
			callback(scaleDown);
		}));

		scaleUp.PlayForward();
		scaleDown.PlayForward();
	}

	/// <summary>
	/// An endless coroutine that must be started with StartCoroutine and stopped by its owner.
	/// Steps are 0.1 s apart. The first step squashes the height to 0.8, tilts to 30 and rises 30
	/// units. The second swings to -5 and the third back to 30. The fourth restores scale, rotation
	/// and height together.
	/// </summary>
	public static IEnumerator SingleBounceAndSqueeze(GameObject go)
	{
		float duration			= 0.1f;
		
		float delay				= 5f;
		
		TweenScale scaleUp 		= go.AddComponent<TweenScale>();
		scaleUp.from			= Vector3.one;
		scaleUp.to	 			= new Vector3(1f, 0.8f, 1f);
		scaleUp.method			= UITweener.Method.EaseIn;
		scaleUp.delay			= 0f;
		scaleUp.duration		= duration;
		
		TweenRotation rotate = go.AddComponent<TweenRotation>();
		rotate.from = Vector3.zero;
		rotate.to = new Vector3(1f,1f,30f);
		rotate.method			= UITweener.Method.EaseIn;
		rotate.delay			= 0f;
		rotate.duration			= duration;
		
		TweenPosition position = go.AddComponent<TweenPosition>();
		// These positions are fixed local coordinates, so the hop only suits an object placed at
		// (-60, -268).
		position.from = new Vector3(-60f,-268f,0f);
		position.to = new Vector3(-60f,-238f,0f);
		position.method			= UITweener.Method.EaseIn;
		position.delay			= 0f;
		position.duration			= duration;
		
		TweenRotation rotate2 = go.AddComponent<TweenRotation>();
		rotate2.from = new Vector3(1f,1f,30f);
		rotate2.to = new Vector3(1f,1f,-5f);
		rotate2.method			= UITweener.Method.EaseIn;
		rotate2.delay			= duration * 1f;
		rotate2.duration			= duration;
		
		TweenRotation rotate3 = go.AddComponent<TweenRotation>();
		rotate3.from = new Vector3(1f,1f,-5f);
		rotate3.to = new Vector3(1f,1f,30f);
		rotate3.method			= UITweener.Method.EaseIn;
		rotate3.delay			= duration * 2f;
		rotate3.duration			= duration;
		
		TweenScale scaleDown = go.AddComponent<TweenScale>();
		scaleDown.from				= new Vector3(1f, 0.8f, 1f);
		scaleDown.to	 				= Vector3.one;
		scaleDown.method			= UITweener.Method.EaseIn;
		scaleDown.delay			= duration * 3f;
		scaleDown.duration			= duration;
		
		
		TweenRotation rotate4 = go.AddComponent<TweenRotation>();
		rotate4.from = new Vector3(1f,1f,30f);
		rotate4.to = Vector3.zero;
		rotate4.method			= UITweener.Method.EaseIn;
		rotate4.delay			= duration * 3f;
		rotate4.duration			= duration;
		
		TweenPosition position2 = go.AddComponent<TweenPosition>();
		position2.from = new Vector3(-60f,-238f,0f);
		position2.to = new Vector3(-60f,-268f,0f);
		position2.method			= UITweener.Method.EaseIn;
		position2.delay			= duration * 3f;
		position2.duration			= duration;
		
		while(true)
		{
			// Every 5 s, all eight tweens are rewound and replayed, so their delays line up the
			// steps again.
			yield return new WaitForSeconds(delay);

			scaleUp.ResetToBeginning(); scaleUp.PlayForward();
			rotate.ResetToBeginning(); rotate.PlayForward();
			position.ResetToBeginning(); position.PlayForward();
			rotate2.ResetToBeginning(); rotate2.PlayForward();
			rotate3.ResetToBeginning(); rotate3.PlayForward();
			rotate4.ResetToBeginning(); rotate4.PlayForward();
			scaleDown.ResetToBeginning(); scaleDown.PlayForward();
			position2.ResetToBeginning(); position2.PlayForward();
		}
	}
	
}
