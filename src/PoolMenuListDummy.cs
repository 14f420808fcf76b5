/*
 * Empty placeholder row for PoolMenuList that holds at most one real item as its child. Detaching
 * only drops the reference, because PoolMenuList reparents the item itself.
 */
using UnityEngine;

public class PoolMenuListDummy : MenuListItem
{
    public MenuListItem child { get; private set; }

    //=========================================================================
    public void AttachItem(MenuListItem item)
    {
        item.gameObject.SetActive(false);
        Util.Attach(this.transform, item.transform);
        this.child = item;
    }

    //=========================================================================
    public void DetachItem()
    {
        this.child = null;
    }
}
