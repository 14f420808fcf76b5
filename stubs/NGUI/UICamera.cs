// Stand-in for NGUI's UICamera, UIEventListener and UIEventTrigger (own code, written from the game's callers).
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public enum EventType { World_3D, UI_3D, World_2D, UI_2D }
    public enum ClickNotification { None, Always, BasedOnDelta }

    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 lastPos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public Camera pressedCam;
        public GameObject last;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
        public float pressTime = 0f;
        public float clickTime = 0f;
        public ClickNotification clickNotification = ClickNotification.Always;
        public bool touchBegan = true;
        public bool pressStarted = false;
        public bool dragStarted = false;
    }

    public delegate void OnCustomInput();

    public static List<UICamera> list = new List<UICamera>();
    public static OnCustomInput onCustomInput;
    public static bool showTooltips = true;
    public static Vector2 lastTouchPosition = Vector2.zero;
    public static Vector3 lastWorldPosition = Vector3.zero;
    public static UICamera current = null;
    public static Camera currentCamera = null;
    public static int currentTouchID = -100;
    public static MouseOrTouch currentTouch = null;
    public static bool inputHasFocus = false;
    public static GameObject genericEventHandler;
    public static GameObject fallThrough;
    public static GameObject hoveredObject;
    public static bool isDragging = false;

    static GameObject mSelected;

    public EventType eventType = EventType.UI_3D;
    public int eventReceiverMask = -1;
    /// <summary>
    /// The input settings from debug through rangeDistance, and eventType and eventReceiverMask
    /// above, are never read in this stub.
    /// </summary>
    public bool debug = false;
    public bool useMouse = true;
    public bool useTouch = true;
    public bool allowMultiTouch = true;
    public bool useKeyboard = true;
    public bool useController = true;
    public bool stickyTooltip = true;
    public float tooltipDelay = 1f;
    public float mouseDragThreshold = 4f;
    public float mouseClickThreshold = 10f;
    public float touchDragThreshold = 40f;
    public float touchClickThreshold = 40f;
    public float rangeDistance = -1f;

    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject before = mSelected;
            mSelected = value;
            if (before != null) Notify(before, "OnSelect", false);
            if (value != null) Notify(value, "OnSelect", true);
        }
    }

    public static int touchCount { get { return Input.touchCount; } }
    public static int dragCount { get { return isDragging ? 1 : 0; } }
    public static Camera mainCamera { get { UICamera c = eventHandler; return c != null ? c.GetComponent<Camera>() : null; } }
    public static UICamera eventHandler { get { foreach (UICamera c in list) if (c != null && c.enabled) return c; return null; } }
    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    public static bool IsPressed(GameObject go)
    {
        return currentTouch != null && currentTouch.pressed == go && go != null;
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null) return;
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        if (genericEventHandler != null && genericEventHandler != go)
            genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    protected virtual void Awake()
    {
        if (GetComponent<Camera>() == null) gameObject.AddComponent<Camera>();
    }

    protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    protected virtual void OnDisable() { list.Remove(this); }

    /// <summary>
    /// Unlike NGUI's UICamera, which raycasts under the pointer, tracks hover and drags and uses
    /// the thresholds above, this stub acts only on the frame mouse button 0 goes down: it sends
    /// OnPress true, OnPress false and OnClick back to back to selectedObject, or else
    /// hoveredObject, which nothing in this stub sets, so a click with neither set does nothing.
    /// </summary>
    protected virtual void Update()
    {
        if (eventHandler != this) return;
        if (!Input.GetMouseButtonDown(0)) return;
        GameObject target = mSelected != null ? mSelected : hoveredObject;
        if (target == null) return;
        Vector3 mp = Input.mousePosition;
        var touch = new MouseOrTouch();
        touch.pos = new Vector2(mp.x, mp.y);
        touch.lastPos = touch.pos;
        touch.current = target;
        touch.pressed = target;
        touch.pressStarted = true;
        touch.pressTime = RealTime.time;
        current = this;
        currentCamera = GetComponent<Camera>();
        currentTouchID = -1;
        currentTouch = touch;
        lastTouchPosition = touch.pos;
        Notify(target, "OnPress", true);
        Notify(target, "OnPress", false);
        Notify(target, "OnClick", null);
        currentTouch = null;
        currentTouchID = -100;
        current = null;
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);

    public object parameter;

    public VoidDelegate onSubmit;
    public VoidDelegate onClick;
    public VoidDelegate onDoubleClick;
    public BoolDelegate onHover;
    public BoolDelegate onPress;
    public BoolDelegate onSelect;
    public FloatDelegate onScroll;
    public VoidDelegate onDragStart;
    public VectorDelegate onDrag;
    public VoidDelegate onDragOver;
    public VoidDelegate onDragOut;
    public VoidDelegate onDragEnd;
    public ObjectDelegate onDrop;
    public BoolDelegate onTooltip;

    void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
    void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
    void OnScroll(float delta) { if (onScroll != null) onScroll(gameObject, delta); }
    void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
    void OnDragOver(GameObject dragged) { if (onDragOver != null) onDragOver(gameObject); }
    void OnDragOut(GameObject dragged) { if (onDragOut != null) onDragOut(gameObject); }
    void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
    void OnDrop(GameObject go) { if (onDrop != null) onDrop(gameObject, go); }
    void OnTooltip(bool show) { if (onTooltip != null) onTooltip(gameObject, show); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    public List<EventDelegate> onHoverOver = new List<EventDelegate>();
    public List<EventDelegate> onHoverOut = new List<EventDelegate>();
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onSelect = new List<EventDelegate>();
    public List<EventDelegate> onDeselect = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onDoubleClick = new List<EventDelegate>();
    public List<EventDelegate> onDragStart = new List<EventDelegate>();
    public List<EventDelegate> onDragEnd = new List<EventDelegate>();
    public List<EventDelegate> onDragOver = new List<EventDelegate>();
    public List<EventDelegate> onDragOut = new List<EventDelegate>();
    public List<EventDelegate> onDrag = new List<EventDelegate>();

    void Fire(List<EventDelegate> list)
    {
        if (current != null) return;
        current = this;
        try { EventDelegate.Execute(list); }
        finally { current = null; }
    }

    void OnHover(bool isOver) { Fire(isOver ? onHoverOver : onHoverOut); }
    void OnPress(bool pressed) { Fire(pressed ? onPress : onRelease); }
    void OnSelect(bool selected) { Fire(selected ? onSelect : onDeselect); }
    void OnClick() { Fire(onClick); }
    void OnDoubleClick() { Fire(onDoubleClick); }
    void OnDragStart() { Fire(onDragStart); }
    void OnDragEnd() { Fire(onDragEnd); }
    void OnDragOver(GameObject go) { Fire(onDragOver); }
    void OnDragOut(GameObject go) { Fire(onDragOut); }
    void OnDrag(Vector2 delta) { Fire(onDrag); }
}
