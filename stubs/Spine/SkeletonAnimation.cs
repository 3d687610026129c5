// Stand-in for Spine's Unity runtime: SkeletonAnimation whose state remembers the animation set on each track.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class TrackEntry
    {
        public Animation Animation;
        public bool Loop;
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return tracks[trackIndex] = new TrackEntry { Animation = new Animation(animationName), Loop = loop };
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry e;
            return tracks.TryGetValue(trackIndex, out e) ? e : null;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public AnimationState state = new AnimationState();

        // Each instance (a clone too) plays its own animations.
        void Awake() { state = new AnimationState(); }
    }
}
