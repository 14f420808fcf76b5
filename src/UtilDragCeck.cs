/*
 * Turns a horizontal swipe that starts on checkCollider into a single callback: 1 for rightward,
 * -1 for leftward. DragStart picks up the scene's UICamera and the callback and enables checking;
 * DragStop(true) pauses it and DragStop(false) resumes it. Each Update looks for a new press over
 * the collider, then checks whether the pointer has moved more than 30 pixels sideways from where
 * it went down, then ends the drag on release. Only the first touch is read on Android and iPhone;
 * other platforms use the left mouse button.
 */
using UnityEngine;
using System;

public class UtilDragCeck : MonoBehaviour
{
    [Header("判定用のコライダー")]
    [SerializeField]
    private Collider2D checkCollider;

    private bool m_StartDrag;
    private Action<int> m_callBack;
    private Camera mainCamera;
    private bool isDrag;
    private Vector2 startPos = Vector2.zero;

    public void DragStart(Action<int> _callBack)
    {
        var _uiCamera = FindObjectOfType<UICamera>();
        this.mainCamera = _uiCamera.GetComponent<Camera>();
        this.m_callBack = _callBack;
        this.m_StartDrag = true;
    }

    /// <summary>
    /// When resuming from a paused state, a drag begun before the pause is dropped, so an old start
    /// position cannot trigger a callback.
    /// </summary>
    public void DragStop(bool stop)
    {
        if (!this.m_StartDrag && !stop)
        {
            //ストップ解除の場合はその前のドラッグも解除.
            this.isDrag = false;
            this.startPos = Vector2.zero;
        }

        this.m_StartDrag = !stop;
    }

    void Update()
    {
        if (!this.m_StartDrag) return;

        // Presses are ignored while the popup menu is open or before DragStart has found a camera.
        if (this.IsTapCheck())
        {
            // メニューが開いている間は機能を止める.
            if (MenuUIRoot.Instance.global.popupMenuPropaty.isOpen) return;
            
            if (this.mainCamera == null) return;

            // 押した場所を画面座標に変更.
            var _point = this.mainCamera.ScreenToWorldPoint(this.GetTouchPosition());

            if (this.checkCollider != null)
            {
                // A zero direction makes the raycast report the colliders at the point itself.
                // Hits are matched by name, so any collider with checkCollider's name also starts
                // a drag.
                RaycastHit2D[] _hits = Physics2D.RaycastAll(_point, Vector2.zero);

                foreach (var _hit in _hits)
                {
                    if (_hit.collider.name == this.checkCollider.name)
                    {
                        this.startPos = this.GetTouchPosition();
                        this.isDrag = true;
                    }
                }
            }
        }

        // ドラッグ開始後のみ通る.
        if (this.isDrag)
        {
            float _dis = this.GetTouchPosition().x - this.startPos.x;
            // Distance is in screen pixels along x only. Starting at x = 400, reaching x = 431
            // calls back with 1, and isDrag is cleared first so one swipe fires once. The press
            // frame itself measures 0 and cannot fire.
            if (Math.Abs(_dis) > 30)
            {
                this.isDrag = false;
                if (_dis > 0)
                {
                    m_callBack(1);
                }
                else if(_dis < 0)
                {
                    m_callBack(-1);
                }
            }
        }

        // 離した時の判定.
        if (this.IsTapUpCheck()){
            // Release ends a drag that never reached the threshold, without any callback.
            this.isDrag = false;
        }
    }

    private bool IsTouchPlatform()
    {
        return App.platform == RuntimePlatform.Android
            || RuntimePlatform.IPhonePlayer == App.platform;
    }

    private bool IsTapCheck()
    {
        if (this.IsTouchPlatform())
        {
            if (Input.touchCount > 0)
            {
                return Input.touches[0].phase == TouchPhase.Began;
            }
        }
        else
        {
            return Input.GetMouseButtonDown(0);
        }

        return false;
    }

    private bool IsTapUpCheck()
    {
        if (this.IsTouchPlatform())
        {
            if (Input.touchCount > 0)
            {
                return Input.touches[0].phase == TouchPhase.Ended
                    || Input.touches[0].phase == TouchPhase.Canceled;
            }
        }
        else
        {
            return Input.GetMouseButtonUp(0);
        }

        return false;
    }

    private Vector3 GetTouchPosition()
    {
        if (this.IsTouchPlatform())
        {
            return new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0);
        }
        else
        {
            return Input.mousePosition;
        }
    }
}
