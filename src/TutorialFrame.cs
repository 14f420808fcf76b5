/*
 * Shows a resizable tutorial frame sprite with an optional title above or below it. Create(pos,
 * size) loads the prefab and attaches it to a root built once for frames. Initialize then sets its
 * world position and size and hides both titles. The parameterless Create only instantiates the
 * prefab. SetFrame later resizes the frame and chooses which title, if any, is shown.
 */
using UnityEngine;

/// <summary>
/// フレーム表示クラス.
/// </summary>
public class TutorialFrame : MonoBehaviour
{
    /// <summary>
    /// Chooses which title SetFrame shows: Up shows the upper one, Down the lower one, and None
    /// neither.
    /// </summary>
    public enum eDirection
    {
        Up,
        Down,
        None,
    }

    private static GameObject sRoot = null;

    [SerializeField]
    private UISprite frameSprite;

    [Header("---文字系")]
    [SerializeField]
    private GameObject upTitleObj;

    [SerializeField]
    private GameObject DownTitleObj;

    [SerializeField]
    private UILabel upLabel;

    [SerializeField]
    private UILabel downLabel;

    /// <summary>
    /// フレーム作成
    /// </summary>
    /// <returns></returns>
    public static TutorialFrame Create()
    {
        // This frame is neither attached to the frame root nor initialized, so its size and titles
        // stay as in the prefab.
        TutorialFrame comp = CreateObject();
        return comp;
    }

    public static TutorialFrame Create(Vector3 pos, Vector2 size)
    {
        if (sRoot == null)
        {
            var loadObject = Resources.Load("UI/UI Root", typeof(GameObject));
            sRoot = Instantiate(loadObject) as GameObject;
            // Named apart from the popup roots. It is created on the first Create(pos, size) and
            // reused after that.
            sRoot.name = "UI Root(Frame)";
        }

        TutorialFrame comp = CreateObject();
        Util.Attach(sRoot, comp.gameObject);

        comp.Initialize(pos, size);

        return comp;
    }

    /// <summary>
    /// 生成処理
    /// </summary>
    /// <returns></returns>
    private static TutorialFrame CreateObject()
    {
        var obj = Resources.Load("Tutorial/TutorialFrame", typeof(GameObject));
        var go = Instantiate(obj) as GameObject;
        TutorialFrame comp = go.GetComponent<TutorialFrame>();
        return comp;
    }

    private void Initialize(Vector3 pos, Vector2 size)
    {
        // Set after attaching and in world space, so the frame ends up at pos whatever its
        // parent's transform is.
        this.gameObject.transform.position = pos;
        // Sizes are truncated to whole pixels, e.g. (120.7, 80.2) gives width 120 and height 80.
        frameSprite.height = (int)size.y;
        frameSprite.width = (int)size.x;
        upTitleObj.SetActive(false);
        DownTitleObj.SetActive(false);
    }

    private void OnDestoroy()
    {
        Destroy(sRoot);
    }

    /// <summary>
    /// フレームの情報を設定して再描画
    /// </summary>
    /// <param name="size"></param>
    public void SetFrame(Vector2 size, string title = "", eDirection dir = eDirection.None)
    {
        frameSprite.height = (int)size.y;
        frameSprite.width = (int)size.x;
        // Only the chosen title's label gets the text, and the other label keeps its old text
        // while hidden.
        switch (dir)
        {
            case eDirection.Up:
                upTitleObj.SetActive(true);
                DownTitleObj.SetActive(false);
                upLabel.text = title;
                break;
            case eDirection.Down:
                upTitleObj.SetActive(false);
                DownTitleObj.SetActive(true);
                downLabel.text = title;
                break;
            case eDirection.None:
                upTitleObj.SetActive(false);
                DownTitleObj.SetActive(false);
                break;
        }
    }
}
