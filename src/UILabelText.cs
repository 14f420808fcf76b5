/*
 * On Start, sets the attached UILabel's text from UtilText.GetText for textName, passing its
 * current text along.
 */
using UnityEngine;

public class UILabelText : MonoBehaviour
{
    public string textName = string.Empty;

    void Start()
    {
        UILabel _label = this.GetComponent<UILabel>();
        if (_label != null) _label.text = UtilText.GetText(this.textName, _label.text);
    }
}
