/*
 * Stand-in for the Spine runtime (outside code): skeleton data and an animation state that records
 * the tracks set on it, with no rendering.
 */
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        public int TrackIndex;
        public Animation Animation;
        public bool Loop;
        public float Delay;
        public float TrackTime;
        public event AnimationState.TrackEntryDelegate Complete;
        public event AnimationState.TrackEntryDelegate End;
        public event AnimationState.TrackEntryDelegate Dispose;
        public bool IsComplete { get; private set; }
        /// <summary>
        /// End fires right after Complete here, whereas in Spine End waits until the entry stops
        /// being current.
        /// </summary>
        internal void FireComplete() { this.IsComplete = true; this.Complete?.Invoke(this); this.End?.Invoke(this); }
        internal void FireDispose() => this.Dispose?.Invoke(this);
    }

    public class Animation
    {
        public string Name { get; }
        public float Duration;
        public Animation(string name) { this.Name = name; }
    }

    /// <summary>Tracks of queued animations; Update completes every non-looping current entry, as time passing would.</summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        private readonly Dictionary<int, List<TrackEntry>> tracks = new Dictionary<int, List<TrackEntry>>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Any name is accepted and the replaced entries get no events, whereas Spine throws
            // for a name not in the skeleton data.
            TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop };
            this.tracks[trackIndex] = new List<TrackEntry> { entry };
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            if (!this.tracks.TryGetValue(trackIndex, out List<TrackEntry> list)) return this.SetAnimation(trackIndex, animationName, loop);
            TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop, Delay = delay };
            list.Add(entry);
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex) => this.tracks.TryGetValue(trackIndex, out List<TrackEntry> list) && list.Count > 0 ? list[0] : null;
        public void ClearTrack(int trackIndex)
        {
            // Cleared entries get only Dispose here, whereas Spine raises End before Dispose.
            if (this.tracks.Remove(trackIndex, out List<TrackEntry> list)) list.ForEach(e => e.FireDispose());
        }

        public void ClearTracks()
        {
            foreach (int index in new List<int>(this.tracks.Keys)) this.ClearTrack(index);
        }

        public void Update()
        {
            foreach (List<TrackEntry> list in this.tracks.Values)
            {
                while (list.Count > 0 && !list[0].Loop)
                {
                    TrackEntry e = list[0];
                    list.RemoveAt(0);
                    e.FireComplete();
                }
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : UnityEngine.Object
    {
    }

    public class SkeletonAnimation
    {
        public SkeletonDataAsset skeletonDataAsset;
        public AnimationState state { get; } = new AnimationState();
        public AnimationState AnimationState => this.state;
        public Dictionary<UnityEngine.Material, UnityEngine.Material> CustomMaterialOverride { get; } = new Dictionary<UnityEngine.Material, UnityEngine.Material>();
        public SkeletonAnimation(SkeletonDataAsset asset) { this.skeletonDataAsset = asset; }
    }
}
