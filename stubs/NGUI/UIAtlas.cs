// Stand-in for NGUI's UIAtlas, UISpriteData and UIFont: blank placeholders, the art is missing (own code, written from the game's callers).
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x = 0;
    public int y = 0;
    public int width = 0;
    public int height = 0;
    public int borderLeft = 0;
    public int borderRight = 0;
    public int borderTop = 0;
    public int borderBottom = 0;
    public int paddingLeft = 0;
    public int paddingRight = 0;
    public int paddingTop = 0;
    public int paddingBottom = 0;

    public bool hasBorder { get { return (borderLeft | borderRight | borderTop | borderBottom) != 0; } }
    public bool hasPadding { get { return (paddingLeft | paddingRight | paddingTop | paddingBottom) != 0; } }

    public void SetRect(int x, int y, int width, int height)
    {
        this.x = x; this.y = y; this.width = width; this.height = height;
    }

    public void SetPadding(int left, int bottom, int right, int top)
    {
        paddingLeft = left; paddingBottom = bottom; paddingRight = right; paddingTop = top;
    }

    public void SetBorder(int left, int bottom, int right, int top)
    {
        borderLeft = left; borderBottom = bottom; borderRight = right; borderTop = top;
    }

    public void CopyFrom(UISpriteData sd)
    {
        if (sd == null) return;
        name = sd.name;
        x = sd.x; y = sd.y; width = sd.width; height = sd.height;
        borderLeft = sd.borderLeft; borderRight = sd.borderRight; borderTop = sd.borderTop; borderBottom = sd.borderBottom;
        paddingLeft = sd.paddingLeft; paddingRight = sd.paddingRight; paddingTop = sd.paddingTop; paddingBottom = sd.paddingBottom;
    }
}

public class UIAtlas : MonoBehaviour
{
    public const int NominalSpriteSize = 64;

    [SerializeField] Material material;
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    [SerializeField] float mPixelSize = 1f;
    UIAtlas mReplacement;   // not serialized: a placeholder replacement would hide this atlas's sprites (the game sets none)

    public Material spriteMaterial
    {
        get { return mReplacement != null ? mReplacement.spriteMaterial : material; }
        set { if (mReplacement != null) mReplacement.spriteMaterial = value; else material = value; }
    }

    public List<UISpriteData> spriteList
    {
        get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
        set { if (mReplacement != null) mReplacement.spriteList = value; else mSprites = value ?? new List<UISpriteData>(); }
    }

    public Texture texture
    {
        get { Material m = spriteMaterial; return m != null ? m.mainTexture : null; }
    }

    public float pixelSize { get { return mPixelSize; } set { mPixelSize = Mathf.Clamp(value, 0.25f, 4f); } }

    public UIAtlas replacement
    {
        get { return mReplacement; }
        set { mReplacement = value == this ? null : value; }
    }

    /// <summary>
    /// Always false in this stub; NGUI's atlas reports premultiplied alpha from its material's
    /// shader.
    /// </summary>
    public bool premultipliedAlpha { get { return false; } }

    public UISpriteData GetSprite(string name)
    {
        if (mReplacement != null) return mReplacement.GetSprite(name);
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData sd in mSprites)
            if (sd != null && sd.name == name) return sd;
        // Missing art: every name resolves to a blank sprite of nominal size.
        var blank = new UISpriteData();
        blank.name = name;
        blank.width = NominalSpriteSize;
        blank.height = NominalSpriteSize;
        return blank;
    }

    public void SortAlphabetically()
    {
        spriteList.Sort((a, b) => string.CompareOrdinal(a != null ? a.name : "", b != null ? b.name : ""));
    }

    /// <summary>
    /// Empty in this stub, so widgets using the atlas are not refreshed; the UIFont one below is
    /// empty as well.
    /// </summary>
    public void MarkAsChanged() { }
}

public class UIFont : MonoBehaviour
{
    [SerializeField] Material mMat;
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] int mSize = 16;
    [SerializeField] UIFont mReplacement;

    public Material material { get { return mMat; } set { mMat = value; } }
    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public int defaultSize { get { return mSize; } set { mSize = value; } }
    public UIFont replacement { get { return mReplacement; } set { mReplacement = value == this ? null : value; } }
    public Texture texture { get { return mMat != null ? mMat.mainTexture : null; } }

    public void MarkAsChanged() { }
}
