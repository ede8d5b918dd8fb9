// Stand-in for the Spine runtime (Spine, Spine.Unity): a skeleton with no art. Its animations play on the engine's
// frame clock, raise their events on the way and Complete at their end. Every placeholder animation lasts
// AnimationLength seconds; the events it raises are those the host that makes the placeholders names in
// PlaceholderEvents for its name's first part (before '_'), spread evenly over its length.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class EventData
    {
        public string Name { get; private set; }
        public EventData(string name) { Name = name; }
    }
    public class Event
    {
        public EventData Data { get; private set; }
        public float Time { get; private set; }
        public Event(float time, EventData data) { Time = time; Data = data; }
        public override string ToString() { return Data.Name; }
    }
    public class Animation
    {
        public string Name { get; private set; }
        public float Duration { get; private set; }
        internal readonly Event[] events;
        public Animation(string name, float duration, Event[] events) { Name = name; Duration = duration; this.events = events; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        /// <summary>The entry queued after this one: none is ever queued here.</summary>
        public TrackEntry Next { get; internal set; }
        /// <summary>Seconds played since the entry started (grows past the length while it loops).</summary>
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;
        internal int raised, completed;
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);
    public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        private readonly Func<string, Animation> find;
        public float TimeScale { get; set; } = 1f;
        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        internal AnimationState(Func<string, Animation> find) { this.find = find; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            ClearTrack(trackIndex);
            TrackEntry entry = new TrackEntry { Animation = find(animationName), TrackIndex = trackIndex, Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }
        public TrackEntry GetCurrent(int trackIndex) { return tracks.TryGetValue(trackIndex, out TrackEntry e) ? e : null; }
        public void ClearTrack(int trackIndex)
        {
            tracks.Remove(trackIndex);
        }
        public void ClearTracks() { foreach (int i in tracks.Keys.ToArray()) ClearTrack(i); }

        internal void Update(float delta)
        {
            foreach (TrackEntry entry in tracks.Values.ToArray())
            {
                if (GetCurrent(entry.TrackIndex) != entry) continue;
                Animation a = entry.Animation;
                entry.TrackTime += delta * TimeScale * entry.TimeScale;
                int loops = a.Duration <= 0f ? 1 : (int)(entry.TrackTime / a.Duration);
                if (!entry.Loop) loops = Math.Min(loops, 1);
                float local = a.Duration <= 0f || loops >= 1 && !entry.Loop ? a.Duration : entry.TrackTime - loops * a.Duration;
                while (entry.completed < loops && GetCurrent(entry.TrackIndex) == entry)
                {
                    while (entry.raised < a.events.Length && GetCurrent(entry.TrackIndex) == entry) Event?.Invoke(entry, a.events[entry.raised++]);
                    entry.completed++;
                    entry.raised = 0;
                    if (GetCurrent(entry.TrackIndex) == entry) Complete?.Invoke(entry);
                    if (!entry.Loop && GetCurrent(entry.TrackIndex) == entry) tracks.Remove(entry.TrackIndex);
                }
                while (entry.raised < a.events.Length && a.events[entry.raised].Time <= local && GetCurrent(entry.TrackIndex) == entry)
                    Event?.Invoke(entry, a.events[entry.raised++]);
            }
        }
    }

    public class Skeleton
    {
        private readonly Dictionary<string, string> attachments = new Dictionary<string, string>();
        public void SetAttachment(string slotName, string attachmentName) { attachments[slotName] = attachmentName; }
        public void SetToSetupPose() { attachments.Clear(); }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        /// <summary>Seconds each placeholder animation lasts.</summary>
        public static float AnimationLength = 1f;
        /// <summary>The events a placeholder animation raises, by its name's first part (there is no art: the host
        /// names them); an animation whose part is not named raises none.</summary>
        public static readonly Dictionary<string, string[]> PlaceholderEvents = new Dictionary<string, string[]>();

        public float timeScale = 1f;
        public bool loop;
        private AnimationState state;
        private Skeleton skeleton;

        public AnimationState AnimationState { get { Init(); return state; } }
        public Skeleton Skeleton { get { Init(); return skeleton; } }

        private void Init()
        {
            if (state != null) return;
            skeleton = new Skeleton();
            state = new AnimationState(Placeholder);
        }
        private static Animation Placeholder(string name)
        {
            string[] names = PlaceholderEvents.TryGetValue(name.Split('_')[0], out string[] e) ? e : new string[0];
            Event[] events = names.Select((n, i) => new Event(AnimationLength * (i + 1) / (names.Length + 1), new EventData(n))).ToArray();
            return new Animation(name, AnimationLength, events);
        }
        private void Update()
        {
            if (state != null) state.Update(Time.deltaTime * timeScale);
        }
    }
}
