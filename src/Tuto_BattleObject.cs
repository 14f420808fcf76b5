/*
 * Lets callers replace the text of one assigned label through SetText.
 */
using UnityEngine;

public class Tuto_BattleObject : MonoBehaviour
{
    public UILabel label;

    public void SetText(string text)
    {
        this.label.text = text;
    }
}
