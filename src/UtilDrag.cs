/*
 * Moves target by the deltas of drag events this object receives, and each of the four directions
 * can be blocked. The start, each step and the end of the drag are forwarded to sendMassegeTarget
 * by SendMessage. move sums the drag since OnDragStart and is handed over with OnDragEnd.
 * SetDragActive stops the target from moving while events are still forwarded.
 */
using UnityEngine;

public class UtilDrag : MonoBehaviour
{
    public Transform target;
    private Vector2 move;
    private bool dragFlag;

    public Vector2 objMove
    {
        get { return move; }
    }

    public GameObject sendMassegeTarget;     //スライド終了時にメッセージを送るオブジェクト

    public bool moveUp = true;
    public bool moveDown = true;
    public bool moveLeft = true;
    public bool moveRight = true;

    void Awake()
    {
        this.move = Vector2.zero;
        this.dragFlag = true;
    }

    void Start()
    {

    }

    void OnDragStart()
    {
        this.move = Vector2.zero;
        this.sendMassegeTarget.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
    }

    void OnDrag(Vector2 delta)
    {
        if (dragFlag)
        {
            Move(delta);
        }
        this.sendMassegeTarget.SendMessage("OnDrag",delta, SendMessageOptions.DontRequireReceiver);
    }

    void OnDragEnd()
    {
        this.sendMassegeTarget.SendMessage("OnDragEnd",this.move, SendMessageOptions.DontRequireReceiver);
    }

    void Move(Vector2 delta)
    {
        if (this.target == null) return;

        // The delta is added before the direction locks zero parts of it, so objMove reports the
        // full drag even when the target stayed put along a blocked axis.
        this.move += delta;
        Vector3 _localPos = this.target.localPosition;

        // ドラッグ条件.
        if (!this.moveUp && delta.y > 0) delta.y = 0;
        if (!this.moveDown && delta.y < 0) delta.y = 0;
        if (!this.moveRight && delta.x > 0) delta.x = 0;
        if (!this.moveLeft && delta.x < 0) delta.x = 0;

        _localPos.x += delta.x;
        _localPos.y += delta.y;

        this.target.localPosition = _localPos;
    }

    public void SetDragActive(bool activeFlag)
    {
        this.dragFlag = activeFlag;
    }
}
