/*
 * Keeps this camera's picture at the reference aspect Configuration.WIDTH / Configuration.HEIGHT
 * by narrowing its viewport on screens wider than that. The first instance to start also creates
 * one shared camera that draws no layers, clears the whole screen to black at depth -100 and
 * survives scene loads, so the area outside the narrowed viewport stays black. On the iPhone
 * player and the macOS editor the component disables itself after that setup, so Update never
 * adjusts the viewport there.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UtilCamera : MonoBehaviour
{
    private Camera mCamera;
    private static Camera mClearCamera;
    public float aspectRate  { get; private set;}
    
    void Awake()
    {
        this.mCamera = this.GetComponent<Camera>();
    }

    void Start()
    {
        if (mClearCamera == null)
        {
            GameObject _go = new GameObject("Clear Camera");
            _go.transform.position = Vector3.zero;
            _go.transform.rotation = Quaternion.identity;
            _go.transform.localScale = Vector3.one;
            DontDestroyOnLoad(_go);

            mClearCamera = _go.AddComponent<Camera>();
            mClearCamera.clearFlags = CameraClearFlags.SolidColor;
            mClearCamera.backgroundColor = Color.black;
            mClearCamera.cullingMask = 0;
            mClearCamera.depth = -100f;
            mClearCamera.rect = new Rect(0f, 0f, 1f, 1f);
        }

        if (App.platform == RuntimePlatform.IPhonePlayer ||
            App.platform == RuntimePlatform.OSXEditor)
        {
            this.enabled = false;
            return;
        }
    }

    void Update()
    {
        // aspectRate is 0 until the first UpdateScreenRate, so the first Update always recomputes.
        // Once narrowed, the camera's aspect matches aspectRate and recomputing stops. On screens
        // narrower than the reference, the full viewport keeps the screen's aspect, so the rect is
        // rebuilt every frame.
        if (!this.IsJustAspect())
        {
            this.UpdateScreenRate();
        }
    }

    private void UpdateScreenRate()
    {
        Rect _viewRect = new Rect();
        float _screenWidth = Configuration.WIDTH;
        float _screenHeight = Configuration.HEIGHT;

        // aspectRate is the reference aspect from the Configuration width and height.
        this.aspectRate = _screenWidth / _screenHeight;
        float _screenAspect = (float)Screen.width / Screen.height;

        //カメラのアスペクト比 > 画面のアスペクト比  
        if (this.aspectRate > _screenAspect)
        {
            // The screen is narrower than the reference, so the full screen is used with no bars.
            _viewRect.x = 0f;
            _viewRect.y = 0f;
            _viewRect.width = 1f;
            _viewRect.height = 1f;
        }
        //カメラのアスペクト比 < 画面のアスペクト比

        else if (this.aspectRate < _screenAspect)
        {
            // Screen width in reference units at the reference height. For a 1600×900 reference on
            // a 2000×900 screen this is 2000, giving x = (2000 − 1600) / 2000 / 2 = 0.1 and width
            // = 0.8, a centered band with 10% black on each side.
            float __screenWidth = Screen.width * _screenHeight / Screen.height;
            _viewRect.x = (__screenWidth - _screenWidth) / __screenWidth / 2f;
            _viewRect.y = 0;
            _viewRect.width = _screenWidth / __screenWidth;
            _viewRect.height = 1;
        }
        else
        {
            _viewRect.x = 0;
            _viewRect.y = 0;
            _viewRect.width = 1;
            _viewRect.height = 1;
        }

        this.mCamera.rect = _viewRect;
        // Makes the camera take its aspect from the new viewport again.
        this.mCamera.ResetAspect();
    }

    private bool IsJustAspect()
    {
        return (Mathf.Abs(this.mCamera.aspect - aspectRate) < float.Epsilon);
    }
}
