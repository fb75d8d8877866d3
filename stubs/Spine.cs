// Stand-in for the Spine runtime (Spine.AnimationState, Spine.TrackEntry) and its Unity component
// (Spine.Unity.SkeletonAnimation). There is no skeleton data, so nothing is drawn and every animation
// lasts AnimationState.PlaceholderDuration seconds.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public delegate void TrackEntryDelegate(TrackEntry trackEntry);

	/// <summary>
	/// One animation playing on one track.
	/// </summary>
	public class TrackEntry
	{
		public string AnimationName { get; internal set; }
		public bool Loop { get; internal set; }
		public int TrackIndex { get; internal set; }
		public float TrackTime { get; internal set; }
		internal bool endFired;
	}

	/// <summary>
	/// Keeps the current entry of each track and fires End once when a non-looping entry has played.
	/// </summary>
	public class AnimationState
	{
		public const float PlaceholderDuration = 1f;

		readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

		public event TrackEntryDelegate End;

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry();
			entry.AnimationName = animationName;
			entry.Loop = loop;
			entry.TrackIndex = trackIndex;
			tracks[trackIndex] = entry;
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			tracks.TryGetValue(trackIndex, out entry);
			return entry;
		}

		internal void Update(float delta)
		{
			// A copy, because an End handler may set a new animation.
			List<TrackEntry> entries = new List<TrackEntry>(tracks.Values);
			foreach (TrackEntry entry in entries)
			{
				entry.TrackTime += delta;
				if (!entry.Loop && !entry.endFired && entry.TrackTime >= PlaceholderDuration)
				{
					entry.endFired = true;
					if (End != null)
					{
						End(entry);
					}
				}
			}
		}
	}
}

namespace Spine.Unity
{
	/// <summary>
	/// The component: owns its own AnimationState and advances it each frame while active.
	/// </summary>
	public class SkeletonAnimation : MonoBehaviour
	{
		Spine.AnimationState stateValue = new Spine.AnimationState();

		public Spine.AnimationState state
		{
			get { return stateValue; }
		}

		void Update()
		{
			stateValue.Update(Time.deltaTime);
		}
	}
}
