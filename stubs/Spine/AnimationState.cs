// Stand-in for Spine's AnimationState, TrackEntry, Animation and Event (plain: tracks keep named entries of 1 s, Complete fires when a track's time passes it).
using System.Collections.Generic;

namespace Spine
{
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

		/// <summary>
		/// Never raised in this stub. Spine raises it for events keyed in an animation.
		/// </summary>
		public event TrackEntryEventDelegate Event;
		public event TrackEntryDelegate Complete;

		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			while (tracks.Count <= trackIndex) tracks.Add(null);
			return tracks[trackIndex] = new TrackEntry(animationName, loop);
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var last = GetCurrent(trackIndex);
			if (last == null) return SetAnimation(trackIndex, animationName, loop);
			while (last.next != null) last = last.next;
			last.next = new TrackEntry(animationName, loop) { delay = delay };
			return last.next;
		}

		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				var entry = tracks[i];
				if (entry == null) continue;
				float before = entry.trackTime, duration = entry.Animation.Duration;
				entry.trackTime += delta;
				if (entry.Loop ? (int)(entry.trackTime / duration) > (int)(before / duration) : before < duration && entry.trackTime >= duration)
					Complete?.Invoke(entry);
				// A delay of zero or less switches at once here, whereas Spine counts such a delay
				// from the end of the previous entry's animation.
				if (tracks[i] == entry && entry.next != null && entry.trackTime >= entry.next.delay)
				{
					entry.next.trackTime = entry.trackTime - entry.next.delay;
					tracks[i] = entry.next;
				}
			}
		}
	}

	public class TrackEntry
	{
		internal float trackTime;
		internal TrackEntry next;
		internal float delay;

		internal TrackEntry(string animationName, bool loop)
		{
			Animation = new Animation(animationName, 1f);
			Loop = loop;
		}

		public Animation Animation { get; }
		public bool Loop { get; set; }
		public float TrackTime { get => trackTime; set => trackTime = value; }
	}

	public class Animation
	{
		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}

		public string Name { get; }
		public float Duration { get; }
	}

	public class Event
	{
		public EventData data;
		public EventData Data => data;
	}

	public class EventData
	{
		public string name;
		public string Name => name;
	}
}
