// Stand-in for the Spine runtime's animation state and Unity components (not the real runtime): nothing is
// animated; tracks hold the animation set on them and events come from Host.FireSpineEvent.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

    public class AnimationState
    {
        Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        public float TimeScale = 1;
        public AnimationStateData Data = new AnimationStateData();
        public event TrackEntryEventDelegate Event;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return tracks[trackIndex] = new TrackEntry { Animation = new Animation { Name = animationName } };
        }

        public void ClearTrack(int trackIndex) { tracks.Remove(trackIndex); }
        public TrackEntry GetCurrent(int trackIndex) { return tracks.TryGetValue(trackIndex, out TrackEntry t) ? t : null; }

        internal void Raise(string eventName) { Event?.Invoke(GetCurrent(0), new Spine.Event { Data = new EventData { Name = eventName } }); }
    }

    public class AnimationStateData
    {
        // Crossfades are playback, which the stand-in leaves out.
        public void SetMix(string fromName, string toName, float duration) { }
    }

    public class TrackEntry
    {
        public Animation Animation;
    }

    public class Animation
    {
        public string Name;
    }

    public class Event
    {
        public EventData Data;
    }

    public class EventData
    {
        public string Name;
    }

    public class Skeleton
    {
        public bool FlipX;
    }
}

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public string initialSkinName;
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [SerializeField] string animationName;
        AnimationState animationState;
        Skeleton skeleton;

        // Made on first use, playing the starting animation (copied by Instantiate) on track 0.
        public AnimationState state
        {
            get
            {
                if (animationState == null)
                {
                    animationState = new AnimationState();
                    if (animationName != null) animationState.SetAnimation(0, animationName, true);
                }
                return animationState;
            }
        }

        public Skeleton Skeleton { get { return skeleton ?? (skeleton = new Skeleton()); } }

        // Track 0's animation; setting it plays it looping there.
        public string AnimationName
        {
            get { return state.GetCurrent(0)?.Animation.Name; }
            set
            {
                animationName = value;
                state.SetAnimation(0, value, true);
            }
        }
    }

    public class SkeletonAnimator : SkeletonRenderer { }

    public class BoneFollower : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
        public string boneName;
        public bool followBoneRotation, followZPosition, followLocalScale, followSkeletonFlip;
    }
}
