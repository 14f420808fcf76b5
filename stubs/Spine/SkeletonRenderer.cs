// Stand-in for spine-unity 2.x's SkeletonRenderer, global namespace (own code, written from the game's callers; no mesh is built, the art being missing).
using System;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class SkeletonRenderer : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public string initialSkinName;
    public bool calculateNormals, calculateTangents;
    public float zSpacing;
    public bool renderMeshes = true, immutableTriangles;
    public bool logErrors;

    [NonSerialized] public bool valid;
    [NonSerialized] public Spine.Skeleton skeleton;

    // Used when there is no data asset, so skeleton (and the animation state) are never null.
    private static Spine.SkeletonData emptyData;

    internal Spine.SkeletonData CurrentSkeletonData()
    {
        Spine.SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : null;
        if (data == null)
        {
            if (emptyData == null) emptyData = Spine.SkeletonData.CreatePlaceholder("empty");
            data = emptyData;
        }
        return data;
    }

    // Rebuilds the skeleton from the data asset, in its setup pose.
    public virtual void Reset()
    {
        skeleton = new Spine.Skeleton(CurrentSkeletonData());
        if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
            skeleton.SetSkin(initialSkinName);
        valid = true;
    }

    public virtual void Awake()
    {
        Reset();
    }
}
