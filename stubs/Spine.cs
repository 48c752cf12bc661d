// Stand-in for the Spine runtime (Spine and Spine.Unity), not its maker's code: nothing is drawn; an
// animation state keeps the names of the playing and the queued animation, so a piece's state can be read.
using System;
using UnityEngine;

namespace Spine
{
    public class AnimationState
    {
        public string playing, queued;

        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            playing = animationName;
            queued = null;
        }

        public void AddAnimation(int trackIndex, string animationName, bool loop, float delay) => queued = animationName;
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : UnityEngine.Object { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute { }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public bool loop;
        public Spine.AnimationState AnimationState { get; private set; }

        /// <summary>Sets up a fresh state from the asset, as on a swap of the asset.</summary>
        public void Awake() => AnimationState = new Spine.AnimationState();
    }
}
