// Stand-in for NGUI, written for this project from its callers: not the library's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of widgets and panels.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
    public Transform cachedTransform
    {
        get { return transform; }
    }

    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    public abstract float alpha { get; set; }
}

/// <summary>
/// A rectangle of the UI with colour, size and depth, centred on its transform. Nothing is
/// drawn, so the redraw requests do nothing.
/// </summary>
public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(value, 2); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(value, 2); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Vector2 relativeSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    /// <summary>
    /// The four corners in world space.
    /// </summary>
    public Vector3[] worldCorners
    {
        get
        {
            float x = mWidth * 0.5f;
            float y = mHeight * 0.5f;
            Transform t = transform;
            return new Vector3[]
            {
                t.TransformPoint(new Vector3(-x, -y, 0f)),
                t.TransformPoint(new Vector3(-x, y, 0f)),
                t.TransformPoint(new Vector3(x, y, 0f)),
                t.TransformPoint(new Vector3(x, -y, 0f)),
            };
        }
    }

    /// <summary>
    /// The widget's bounds in relativeParent's space.
    /// </summary>
    public Bounds CalculateBounds(Transform relativeParent)
    {
        return NGUIMath.BoundsOf(worldCorners, relativeParent);
    }

    public void ParentHasChanged()
    {
    }

    public void Invalidate(bool includeChildren)
    {
    }

    public void SetDirty()
    {
    }
}

/// <summary>
/// A text widget.
/// </summary>
public class UILabel : UIWidget
{
    [SerializeField] private string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

/// <summary>
/// Base of sprites and textures: how the image fills the widget.
/// </summary>
public class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
        Advanced,
    }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected float mFillAmount = 1f;
    [SerializeField] protected bool mInvert = false;

    public virtual Type type
    {
        get { return mType; }
        set { mType = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    public bool invert
    {
        get { return mInvert; }
        set { mInvert = value; }
    }
}

/// <summary>
/// A sprite taken by name from an atlas.
/// </summary>
public class UISprite : UIBasicSprite
{
    [SerializeField] private UIAtlas mAtlas;
    [SerializeField] private string mSpriteName = "";

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }
}

/// <summary>
/// A widget showing a texture.
/// </summary>
public class UITexture : UIBasicSprite
{
    [SerializeField] private Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}

/// <summary>
/// One sprite of an atlas: its name and pixel size.
/// </summary>
public class UISpriteData
{
    public string name = "";
    public int width;
    public int height;
}

/// <summary>
/// A set of named sprites on one texture, or a reference that forwards to a replacement atlas.
/// The art is missing, so an atlas that holds no sprite data answers each name with a blank
/// sprite, as the engine answers missing art with a blank placeholder.
/// </summary>
public class UIAtlas : MonoBehaviour
{
    [SerializeField] private Material material;
    [SerializeField] private List<UISpriteData> mSprites = new List<UISpriteData>();
    [SerializeField] private UIAtlas mReplacement;

    public UIAtlas replacement
    {
        get { return mReplacement; }
        set { mReplacement = value != this ? value : null; }
    }

    public Texture texture
    {
        get
        {
            if (mReplacement != null)
            {
                return mReplacement.texture;
            }
            return material != null ? material.mainTexture : null;
        }
    }

    public UISpriteData GetSprite(string name)
    {
        if (mReplacement != null)
        {
            return mReplacement.GetSprite(name);
        }
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        if (mSprites.Count == 0)
        {
            UISpriteData blank = new UISpriteData();
            blank.name = name;
            return blank;
        }
        for (int i = 0; i < mSprites.Count; ++i)
        {
            if (mSprites[i].name == name)
            {
                return mSprites[i];
            }
        }
        return null;
    }
}

/// <summary>
/// A font: the engine font it draws with, and its size and style.
/// </summary>
public class UIFont : MonoBehaviour
{
    [SerializeField] private Font mDynamicFont;
    [SerializeField] private int mDynamicFontSize = 16;
    [SerializeField] private FontStyle mDynamicFontStyle = FontStyle.Normal;

    public Font dynamicFont
    {
        get { return mDynamicFont; }
    }

    public int size
    {
        get { return mDynamicFontSize; }
    }

    public FontStyle dynamicFontStyle
    {
        get { return mDynamicFontStyle; }
    }
}
