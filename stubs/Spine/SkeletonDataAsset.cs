// Stand-in for spine-unity 2.x's SkeletonDataAsset and AtlasAsset (plain data), global namespace (own code, written from the game's callers; the art is missing, so the data is a placeholder skeleton).
using System;
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject
{
    public AtlasAsset[] atlasAssets;
    public TextAsset skeletonJSON;
    public float scale = 1;
    public string[] fromAnimation = new string[0];
    public string[] toAnimation = new string[0];
    public float[] duration = new float[0];
    public float defaultMix;

    [NonSerialized] private Spine.SkeletonData skeletonData;
    [NonSerialized] private Spine.AnimationStateData stateData;

    // Drops the built data, so the next GetSkeletonData builds it again.
    public void Reset()
    {
        skeletonData = null;
        stateData = null;
    }

    public Spine.SkeletonData GetSkeletonData(bool quiet)
    {
        if (skeletonData == null)
        {
            skeletonData = Spine.SkeletonData.CreatePlaceholder(name);
            FillStateData();
        }
        return skeletonData;
    }

    public Spine.AnimationStateData GetAnimationStateData()
    {
        GetSkeletonData(true);
        return stateData;
    }

    private void FillStateData()
    {
        stateData = new Spine.AnimationStateData(skeletonData) { DefaultMix = defaultMix };
        int count = Math.Min(fromAnimation == null ? 0 : fromAnimation.Length, toAnimation == null ? 0 : toAnimation.Length);
        for (int i = 0; i < count; i++)
        {
            if (string.IsNullOrEmpty(fromAnimation[i]) || string.IsNullOrEmpty(toAnimation[i])) continue;
            stateData.SetMix(fromAnimation[i], toAnimation[i], duration != null && i < duration.Length ? duration[i] : 0);
        }
    }
}

public class AtlasAsset : ScriptableObject
{
    public TextAsset atlasFile;
    public Material[] materials;
}
