// Stand-in for spine-unity 2.x's SkeletonAnimation, global namespace (own code, written from the game's callers).
using System;
using UnityEngine;

public class SkeletonAnimation : SkeletonRenderer
{
    public bool loop;
    public float timeScale = 1;
    [NonSerialized] public Spine.AnimationState state;

    [SerializeField] private string _animationName;

    // Reading gives the animation playing on track 0. Setting a new name plays it on track 0 with `loop`; a null or
    // empty name clears the track; setting the name already set does nothing.
    public string AnimationName
    {
        get
        {
            Spine.TrackEntry entry = state == null ? null : state.GetCurrent(0);
            return entry == null ? null : entry.Animation.Name;
        }
        set
        {
            if (_animationName == value) return;
            _animationName = value;
            if (string.IsNullOrEmpty(value))
                state.ClearTrack(0);
            else
                state.SetAnimation(0, value, loop);
        }
    }

    // A new skeleton and a new state (listeners of the old state are dropped); the set animation restarts.
    public override void Reset()
    {
        base.Reset();
        Spine.AnimationStateData stateData = skeletonDataAsset != null ? skeletonDataAsset.GetAnimationStateData() : null;
        state = new Spine.AnimationState(stateData ?? new Spine.AnimationStateData(skeleton.Data));
        if (!string.IsNullOrEmpty(_animationName))
        {
            state.SetAnimation(0, _animationName, loop);
            Advance(0);
        }
    }

    public virtual void Update()
    {
        Advance(Time.deltaTime);
    }

    private void Advance(float deltaTime)
    {
        if (!valid || state == null) return;
        deltaTime *= timeScale;
        skeleton.Update(deltaTime);
        state.Update(deltaTime);
        // A listener may have called Reset, which replaces skeleton and state.
        state.Apply(skeleton);
        skeleton.UpdateWorldTransform();
    }
}
