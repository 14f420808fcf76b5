/*
 * Holds one label look (main color, optional two-color gradient, outline or shadow effect). The
 * look can be filled from a numbered preset, captured from an existing UILabel, or read from text,
 * and then written onto any UILabel. SetLabelStatus chains SetBackup(int) and SetLabel, so a
 * preset index becomes label properties in one call. GetText and SetText form a line-based text
 * round trip of the same fields, while ToString gives a readable dump that SetText cannot read
 * back. Equals and SetLabel agree on which fields matter: gradient colors only when the gradient
 * is on, and effect color and distance only when an effect style is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabelSetting
{
    /// <summary>
    /// The values are preset indices understood by SetBackup(int): Bold selects case 4 and
    /// Attantion selects case 10.
    /// </summary>
    public enum LabelType { Bold = 4, Attantion = 10 }
    /// <summary>
    /// Casts the enum to its preset index, so LabelType.Bold behaves exactly like SetLabelStatus(4,
    /// label).
    /// </summary>
    public void SetLabelStatus(LabelType _type, UILabel _label) { SetLabelStatus((int)_type, _label); }
    /// <summary>
    /// Display name of the preset; SetBackup(UILabel) never assigns it, so a setting built from a
    /// label keeps null here.
    /// </summary>
    public string typeName;

    public Color color;
    public Color gradationTop;
    public Color gradationBottom;
    public Color effectColor;
    public Vector2 effectDistance;
    public bool applyGradient;
    public UILabel.Effect effectStyle;
    /// <summary>
    /// Preset index last passed to SetBackup(int), or -1 after capturing from a label; the
    /// parameterless constructor leaves it at 0.
    /// </summary>
    public int type;

    private static Dictionary<string, int> dictionary;

    /// <summary>
    /// Starts as plain white text with no gradient and no effect; the black gradient and effect
    /// colors only matter once applyGradient or effectStyle is turned on.
    /// </summary>
    public UILabelSetting()
    {
        this.typeName = "New";
        this.color = Color.white;
        this.gradationTop = Color.black;
        this.gradationBottom = Color.black;
        this.applyGradient = false;
        this.effectStyle = UILabel.Effect.None;
        this.effectDistance = Vector2.zero;
        this.effectColor = Color.black;
    }

    /// <summary>
    /// Captures the label's current look; typeName is not assigned on this path.
    /// </summary>
    public UILabelSetting(UILabel _label)
    {
        this.SetBackup(_label);
    }

    /// <summary>
    /// Converts a 0–255 channel to Unity's 0–1 range, e.g. 191 gives 191 / 255 ≈ 0.749; dividing by
    /// 255f keeps the fraction that integer division would drop.
    /// </summary>
    private float GetColor(int _color)
    {
        return _color / 255f;
    }

    /// <summary>
    /// The three-argument Color constructor sets alpha to 1, so every preset color built here is
    /// fully opaque.
    /// </summary>
    private Color GetColor(int _r, int _g, int _b)
    {
        return new Color(GetColor(_r), GetColor(_g), GetColor(_b));
    }

    /// <summary>
    /// Loading must come before applying, because SetLabel reads the fields that SetBackup(int)
    /// fills.
    /// </summary>
    public void SetLabelStatus(int _index, UILabel _label)
    {
        SetBackup(_index);
        SetLabel(_label);
    }

    /// <summary>
    /// Overwrites only the fields named in the matching case, and any field a case skips keeps what
    /// it held before. An index outside 1–19 hits the default branch, changes no look field, but is
    /// still stored in type.
    /// </summary>
    public void SetBackup(int _index)
    {
        switch (_index)
        {
            // 影白文字1
            case 1:
                this.typeName = "影白文字1";
                this.color = Color.white;
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 影白文字2
            case 2:
                this.typeName = "影白文字2";
                this.color = GetColor(191, 191, 191);
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 影白文字3
            case 3:
                this.typeName = "影白文字3";
                this.color = GetColor(166, 166, 166);
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 枠白文字1
            case 4:
                this.typeName = "枠白文字1";
                this.color = Color.white;
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Outline;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(1f, 1f);
                break;

            // 影金文字1
            case 5:
                this.typeName = "影金文字1";
                this.color = Color.white;
                // Case 5 is the only preset that turns the gradient on, so it is the only one that
                // sets the top and bottom colors.
                this.applyGradient = true;
                this.gradationTop = GetColor(255, 237, 161);
                this.gradationBottom = GetColor(144, 119, 65);
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 黒文字1
            case 6:
                this.typeName = "黒文字1";
                this.color = Color.black;
                this.applyGradient = false;
                // With no effect, SetLabel does not write effect color or distance, so leaving the
                // old values here does not change the label.
                this.effectStyle = UILabel.Effect.None;
                break;

            // 影黒文字1
            case 7:
                this.typeName = "影黒文字1";
                this.color = Color.black;
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = GetColor(191, 191, 191);
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 影黒文字2
            case 8:
                this.typeName = "影黒文字2";
                this.color = Color.black;
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = GetColor(141, 141, 141);
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 白文字1
            case 9:
                this.typeName = "白文字1";
                this.color = Color.white;
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.None;
                break;

            // 影赤文字1
            case 10:
                this.typeName = "影赤文字1";
                this.color = GetColor(226, 48, 48);
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 枠赤アビ1
            case 11:
                this.typeName = "枠赤アビ1";
                this.color = Color.red;
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 枠青アビ1
            case 12:
                this.typeName = "枠青アビ1";
                this.color = GetColor(36, 149, 255);
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 枠黄アビ1
            case 13:
                this.typeName = "枠黄アビ1";
                this.color = Color.yellow;
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 枠橙アビ1
            case 14:
                this.typeName = "枠橙アビ1";
                this.color = GetColor(255, 128, 0);
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 枠紫アビ1
            case 15:
                this.typeName = "枠紫アビ1";
                this.color = GetColor(149, 96, 255);
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 枠翠アビ1
            case 16:
                this.typeName = "枠翠アビ1";
                this.color = Color.green;
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 枠桃アビ1
            case 17:
                this.typeName = "枠桃アビ1";
                this.color = GetColor(255, 39, 242);
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 枠緑アビ1
            case 18:
                this.typeName = "枠緑アビ1";
                this.color = GetColor(156, 255, 0);
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.black;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            // 枠黒文字1
            case 19:
                this.typeName = "枠黒文字1";
                this.color = Color.black;
                this.applyGradient = false;
                this.effectStyle = UILabel.Effect.Shadow;
                this.effectColor = Color.white;
                this.effectDistance = new Vector2(2f, 2f);
                break;

            default:
                break;
        }
        // Runs for every index, known or not, so type can name an index that set nothing.
        this.type = _index;
    }

    /// <summary>
    /// Copies every look field from the label, including gradient and effect values that are
    /// switched off, and marks the result as not coming from a preset.
    /// </summary>
    public void SetBackup(UILabel _label)
    {
        this.color = _label.color;
        this.gradationTop = _label.gradientTop;
        this.gradationBottom = _label.gradientBottom;
        this.effectColor = _label.effectColor;
        this.applyGradient = _label.applyGradient;
        this.effectStyle = _label.effectStyle;
        this.effectDistance = _label.effectDistance;
        // -1 lies outside the preset indices, so type tells a captured setting apart from a loaded
        // one.
        this.type = -1;
    }

    /// <summary>
    /// Always writes the main color, the gradient switch and the effect style. Gradient colors are
    /// written only when the gradient is on, and effect color and distance only when an effect is
    /// set, so the label keeps its own values for the parts that are off.
    /// </summary>
    public void SetLabel(UILabel _label)
    {
        _label.color = this.color;
        _label.applyGradient = this.applyGradient;
        if (this.applyGradient)
        {
            _label.gradientTop = this.gradationTop;
            _label.gradientBottom = this.gradationBottom;
        }
        _label.effectStyle = this.effectStyle;
        if (this.effectStyle != UILabel.Effect.None)
        {
            _label.effectColor = this.effectColor;
            _label.effectDistance = this.effectDistance;
        }
    }

    /// <summary>
    /// Covers the same fields SetLabel writes and ignores typeName and type, so two settings with
    /// different names but the same visible look compare equal. Each check runs only while flag is
    /// still true, so the first mismatch ends the comparison.
    /// </summary>
    public override bool Equals(System.Object obj)
    {
        if (!(obj is UILabelSetting)) return false;
        UILabelSetting _settings = (UILabelSetting)obj;
        bool flag = true;
        flag &= this.color.Equals(_settings.color);
        
        if (flag) flag &= this.applyGradient == _settings.applyGradient;

        // Gradient colors count only when both sides have the gradient on, which the previous
        // check guarantees once flag is still true.
        if (flag && this.applyGradient)
        {
            flag &= this.gradationTop.Equals(_settings.gradationTop);
            if (flag) flag &= this.gradationBottom.Equals(_settings.gradationBottom);
        }

        if (flag) flag &= this.effectStyle == _settings.effectStyle;
        // Likewise, effect color and distance are compared only when both share a style other than
        // None.
        if (flag && this.effectStyle != UILabel.Effect.None)
        {
            flag &= this.effectColor.Equals(_settings.effectColor);
            if (flag) flag &= this.effectDistance.Equals(_settings.effectDistance);
        }

        return flag;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Readable dump using Unity's own Color and Vector2 formatting; fields that SetLabel would
    /// skip print as empty after their key.
    /// </summary>
    public override string ToString()
    {
        System.Text.StringBuilder _builder = new System.Text.StringBuilder();

        _builder.Append(this.typeName + "\n");

        _builder.Append("color:" + this.color.ToString() + "\n");
        _builder.Append("applyGradient:" + Convert.ToString(this.applyGradient) + "\n");
        _builder.Append("gradientTop:" + ((this.applyGradient) ? this.gradationTop.ToString() : string.Empty) + "\n");
        _builder.Append("gradientBottom:" + ((this.applyGradient) ? this.gradationBottom.ToString() : string.Empty) + "\n");
        _builder.Append("effectStyle:" + this.effectStyle.ToString() + "\n");
        _builder.Append("effectDistance:" + ((this.effectStyle != UILabel.Effect.None) ? this.effectDistance.ToString() : string.Empty) + "\n");
        _builder.Append("effectColor:" + ((this.effectStyle != UILabel.Effect.None) ? this.effectColor.ToString() : string.Empty));

        return _builder.ToString();
    }

    /// <summary>
    /// Joins the four channels with '+', e.g. opaque white becomes "1+1+1+1", so the value holds no
    /// ':' for SetText to split on.
    /// </summary>
    private string GetColorString(Color _color)
    {
        return _color.r.ToString() + "+" +
               _color.g.ToString() + "+" +
               _color.b.ToString() + "+" +
               _color.a.ToString();
    }

    /// <summary>
    /// Produces the text SetText reads: the name on the first line, then one key:value line per
    /// field, with colors as r+g+b+a, the effect style as its integer value and the distance as
    /// x+y. Gradient and effect values that are switched off are written empty.
    /// </summary>
    public string GetText()
    {
        System.Text.StringBuilder _builder = new System.Text.StringBuilder();

        _builder.Append(this.typeName + "\n");

        _builder.Append("color:" + this.GetColorString(this.color) + "\n");
        _builder.Append("applyGradient:" + Convert.ToString(this.applyGradient) + "\n");
        _builder.Append("gradientTop:" + ((this.applyGradient) ? this.GetColorString(this.gradationTop) : string.Empty) + "\n");
        _builder.Append("gradientBottom:" + ((this.applyGradient) ? this.GetColorString(this.gradationBottom) : string.Empty) + "\n");
        _builder.Append("effectStyle:" + ((int)this.effectStyle).ToString() + "\n");
        _builder.Append("effectDistance:" + ((this.effectStyle != UILabel.Effect.None) ? this.effectDistance.x.ToString() + "+" + this.effectDistance.y.ToString() : string.Empty) + "\n");
        _builder.Append("effectColor:" + ((this.effectStyle != UILabel.Effect.None) ? this.GetColorString(this.effectColor) : string.Empty));

        return _builder.ToString();
    }

    /// <summary>
    /// The first line always becomes typeName; each later line is split at ':' and dispatched on
    /// its key. Unknown keys are ignored, so keys may come in any order. type is not changed here.
    /// </summary>
    public void SetText(string _text)
    {
        string[] _lines = _text.Split('\n');
        this.typeName = _lines[0];
        string[] _words = null;
        
        for (int i = 1; i < _lines.Length; i++)
        {
            _words = _lines[i].Split(':');

            switch (_words[0])
            {
                case "color":
                    string[] _colors = _words[1].Split('+');
                    // float.Parse reads with the current culture, as float.ToString in GetText
                    // writes, so the text reads back as written only under the same culture
                    // settings.
                    this.color = new Color(float.Parse(_colors[0]),
                                           float.Parse(_colors[1]),
                                           float.Parse(_colors[2]),
                                           float.Parse(_colors[3]));
                    break;

                case "applyGradient":
                    this.applyGradient = Convert.ToBoolean(_words[1]);
                    break;

                case "gradientTop":
                    // An empty value, as GetText writes when the gradient is off, resets the color
                    // to white instead of keeping the old one.
                    if (!string.IsNullOrEmpty(_words[1]))
                    {
                        string[] _topColors = _words[1].Split('+');
                        this.gradationTop = new Color(float.Parse(_topColors[0]),
                                                      float.Parse(_topColors[1]),
                                                      float.Parse(_topColors[2]),
                                                      float.Parse(_topColors[3]));
                    }
                    else
                    {
                        this.gradationTop = Color.white;
                    }
                    break;

                case "gradientBottom":
                    if (!string.IsNullOrEmpty(_words[1]))
                    {
                        string[] _bottomColors = _words[1].Split('+');
                        this.gradationBottom = new Color(float.Parse(_bottomColors[0]),
                                                         float.Parse(_bottomColors[1]),
                                                         float.Parse(_bottomColors[2]),
                                                         float.Parse(_bottomColors[3]));
                    }
                    else
                    {
                        this.gradationBottom = Color.white;
                    }
                    break;

                case "effectStyle":
                    // The integer is cast straight to UILabel.Effect, matching the (int) cast in
                    // GetText.
                    int _index = int.Parse(_words[1]);
                    this.effectStyle = (UILabel.Effect)_index;
                    break;

                case "effectDistance":
                    // Unlike the color keys, an empty distance leaves the previous effectDistance
                    // in place.
                    if (!string.IsNullOrEmpty(_words[1]))
                    {
                        string[] _distances = _words[1].Split('+');
                        this.effectDistance = new Vector2(float.Parse(_distances[0]),
                                                          float.Parse(_distances[1]));
                    }
                    break;

                case "effectColor":
                    if (!string.IsNullOrEmpty(_words[1]))
                    {
                        string[] _effectColors = _words[1].Split('+');
                        this.effectColor = new Color(float.Parse(_effectColors[0]),
                                                     float.Parse(_effectColors[1]),
                                                     float.Parse(_effectColors[2]),
                                                     float.Parse(_effectColors[3]));
                    }
                    else
                    {
                        this.effectColor = Color.white;
                    }
                    break;
               
                default:
                    break;
            }
        }
        // Logs the parsed result in the ToString layout.
        Debug.Log(this.ToString());
    }
}
