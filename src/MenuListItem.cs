/*
 * Row component read by MenuList. basePos is the saved layout position, column and padding drive
 * the table layout, and height and width come from the required UIWidget.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class MenuListItem : MonoBehaviour
{
    public Vector3 basePos;

    // バウンド
    public bool isCalculateBounds = false;
    private Bounds bounds;

    public int column = 1;
    public Vector2 padding = new Vector2(0, 10);

    // 横縦の長さ
    public float height
    {
        get
        {
            UIWidget widget = this.GetComponent<UIWidget>();
            return widget.height;
        }
    }

    // 横縦の長さを計算
    public float boundsHeight
    {
        get
        {
            // Bounds are measured once and then cached. Setting isCalculateBounds back to false
            // forces a new measurement.
            if (!this.isCalculateBounds)
            {
                this.isCalculateBounds = true;
                this.bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, true);
            }
            float sb = (float)Math.Abs(this.bounds.max.y - this.bounds.min.y);

            return sb;
        }
    }

    //=========================================================================
    public float width
    {
        get
        {
            UIWidget widget = this.GetComponent<UIWidget>();
            return widget.width;
        }
    }
}
