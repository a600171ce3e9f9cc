// Stand-in for the Spine C# runtime (Spine.Skeleton colour, Spine.AnimationState tracks, TrackEntry): keeps colours and the animation set
// on each track; no bones, timing or drawing.
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		public float r = 1f, g = 1f, b = 1f, a = 1f;

		readonly Dictionary<string, Slot> m_Slots = new Dictionary<string, Slot>();

		/// <summary>
		/// The slot of that name (no skeleton data here: a slot is kept for each name asked).
		/// </summary>
		public Slot FindSlot(string slotName)
		{
			Slot slot;
			if (!m_Slots.TryGetValue(slotName, out slot))
				m_Slots[slotName] = slot = new Slot();
			return slot;
		}
	}

	public class Slot
	{
		public float r = 1f, g = 1f, b = 1f, a = 1f;
	}

	public class AnimationState
	{
		readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

		public float TimeScale { get; set; }

		public AnimationState()
		{
			TimeScale = 1f;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			while (m_Tracks.Count <= trackIndex)
				m_Tracks.Add(null);
			TrackEntry entry = new TrackEntry(animationName);
			m_Tracks[trackIndex] = entry;
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
		}

		public void ClearTracks()
		{
			m_Tracks.Clear();
		}
	}

	public class TrackEntry
	{
		readonly string m_AnimationName;

		internal TrackEntry(string animationName)
		{
			m_AnimationName = animationName;
		}

		public override string ToString()
		{
			return m_AnimationName ?? "<none>";
		}
	}
}
