/*
 * Sizes a UIWidget on this object, added if missing, to span a UIWrapContent's full index range.
 */
using System;
using UnityEngine;

public class UIScrollBounds : MonoBehaviour
{
    [SerializeField]
    private UIWrapContent wrapContent;

    private UIWidget widget;

    void Start()
    {
        if (this.wrapContent == null)
        {
            this.wrapContent = GetComponent<UIWrapContent>();
        }

        this.widget = this.gameObject.GetComponent<UIWidget>();
        if (this.widget == null)
        {
            this.widget = this.gameObject.AddComponent<UIWidget>();
        }
    }

    /// <summary>
    /// Needs Start first. Height is itemSize × (maxIndex + |minIndex|), e.g. itemSize 100, minIndex
    /// -4, maxIndex 0 gives 400.
    /// </summary>
    public void CalcWidget()
    {
        this.widget.height = this.wrapContent.itemSize * (this.wrapContent.maxIndex + Math.Abs(this.wrapContent.minIndex));
        this.widget.pivot = UIWidget.Pivot.Top;
        gameObject.transform.localPosition = new Vector3(0, 0, 0);
    }

    public bool widgetActive { set { widget.gameObject.SetActive(value); } }
    
    void Update()
    {

    }
}
