// Stand-in for spine-unity's inspector attributes SpineAnimation, SpineSlot and SpineAttachment (own code, written from the game's callers; they only mark fields).
using UnityEngine;

public class SpineAnimation : PropertyAttribute
{
    public string startsWith;
    public string dataField;

    public SpineAnimation(string startsWith = "", string dataField = "")
    {
        this.startsWith = startsWith;
        this.dataField = dataField;
    }
}

public class SpineSlot : PropertyAttribute
{
    public string startsWith;
    public string dataField;

    public SpineSlot(string startsWith = "", string dataField = "")
    {
        this.startsWith = startsWith;
        this.dataField = dataField;
    }
}

public class SpineAttachment : PropertyAttribute
{
    public bool currentSkinOnly, returnAttachmentPath, placeholdersOnly;
    public string slotField;
    public string dataField;

    public SpineAttachment(bool currentSkinOnly = true, bool returnAttachmentPath = false, bool placeholdersOnly = false, string slotField = "", string dataField = "")
    {
        this.currentSkinOnly = currentSkinOnly;
        this.returnAttachmentPath = returnAttachmentPath;
        this.placeholdersOnly = placeholdersOnly;
        this.slotField = slotField;
        this.dataField = dataField;
    }
}
