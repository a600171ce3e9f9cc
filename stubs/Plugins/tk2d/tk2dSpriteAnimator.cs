// Stand-in for 2D Toolkit's flipbook animator (tk2dSpriteAnimator, tk2dSpriteAnimation, tk2dSpriteAnimationClip): plays clips over game time, sets the sprite id per frame and fires AnimationCompleted; no rendering.
using System;
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public int DefaultClipId;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	tk2dSpriteAnimationClip m_Clip;
	float m_ClipTime;
	bool m_Playing;

	public tk2dBaseSprite Sprite { get { return GetComponent<tk2dBaseSprite>(); } }
	public bool Playing { get { return m_Playing; } }

	public void Play()
	{
		if (Library != null && DefaultClipId >= 0 && DefaultClipId < Library.clips.Length)
			Play(Library.clips[DefaultClipId]);
	}

	/// <summary>A name the library lacks (its art is missing here) plays as a blank one-frame clip, so completion still follows.</summary>
	public void Play(string name)
	{
		tk2dSpriteAnimationClip clip = Library != null ? Library.GetClipByName(name) : null;
		Play(clip ?? new tk2dSpriteAnimationClip { name = name, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once });
	}

	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip == null)
			return;
		m_Clip = clip;
		m_ClipTime = 0f;
		m_Playing = true;
		SetFrame(0);
	}

	public void Stop()
	{
		m_Playing = false;
	}

	void Update()
	{
		if (!m_Playing)
			return;
		m_ClipTime += Time.deltaTime;
		int frameCount = Mathf.Max(1, m_Clip.frames.Length);
		int frame = (int)(m_ClipTime * m_Clip.fps);
		if (m_Clip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Loop && frame >= frameCount)
		{
			m_Playing = false;
			SetFrame(frameCount - 1);
			if (AnimationCompleted != null)
				AnimationCompleted(this, m_Clip);
			return;
		}
		SetFrame(frame % frameCount);
	}

	void SetFrame(int frame)
	{
		tk2dBaseSprite sprite = Sprite;
		if (sprite != null && frame < m_Clip.frames.Length)
			sprite.spriteId = m_Clip.frames[frame].spriteId;
	}
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public int GetClipIdByName(string name)
	{
		for (int i = 0; i < clips.Length; i++)
			if (clips[i].name == name)
				return i;
		return -1;
	}

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		int id = GetClipIdByName(name);
		return id == -1 ? null : clips[id];
	}
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	/// <summary>
	/// Only three of tk2d's wrap modes exist here; tk2d's PingPong, LoopSection and random modes
	/// are absent.
	/// </summary>
	public enum WrapMode { Loop, Once, Single }

	public string name;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;
}

[Serializable]
public class tk2dSpriteAnimationFrame
{
	/// <summary>
	/// A frame holds only a sprite id, so tk2d's per-frame events and AnimationEventTriggered do
	/// not exist in this stub.
	/// </summary>
	public int spriteId;
}
