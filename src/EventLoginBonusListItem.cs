/*
 * Shows one day's login-bonus reward in a list. Initialize picks how to draw the reward from the
 * type set earlier by SetType, labels the day, and marks the reward as received. A card reward is
 * drawn by a card prefab that is created once and reused on later calls. Other rewards use
 * spriteIcon with one of two atlases and sizes. When today's reward has just been received,
 * GetIconAnimation shrinks a stamp sprite into place, with scrolling locked when a scroll view is
 * set, and a click handled in Update can jump it to its final state through SkipGetAnimation.
 */
using System;
using System.Collections;
using UnityEngine;
using Gz.Masterdata;

public class EventLoginBonusListItem : MenuListItem
{
    /// <summary>
    /// アイコンの種類
    /// </summary>
    public enum eIconType
    {
        /// <summary>
        /// カード
        /// </summary>
        card = 1,
        /// <summary>
        /// 結晶
        /// </summary>
        jewel,
        /// <summary>
        /// 素材
        /// </summary>
        material,
        /// <summary>
        /// アイテム
        /// </summary>
        item,
        /// <summary>
        /// ルーンストーン
        /// </summary>
        linestone = 6,
        /// <summary>
        /// マナ
        /// </summary>
        mana,
        /// <summary>
        /// JIL
        /// </summary>
        jil,
        /// <summary>
        /// フレンドポイント
        /// </summary>
        fp,
        /// <summary>
        /// EXP
        /// </summary>
        exp = 11
    }

	[SerializeField]
	private UISprite spriteIcon;

	[SerializeField]
	private UILabel valueDays;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private GameObject getIconParent;

	[SerializeField]
	private UISprite spriteItemGet;

    [SerializeField]
    private UISprite spriteBg;

    [SerializeField]
    private UIAtlas uiAtlas;

    private UIAtlas atlas;

    private MenuCardData menuCard;
  
    /// <summary>
    /// True while a click may skip the received-stamp animation. It is cleared once the stamp is
    /// back under the first child and scrolling is re-enabled.
    /// </summary>
    private bool isGetAnimation = false;

    /// <summary>
    /// Initialize reads this, so SetType must run first; left unset, every item draws as a card.
    /// </summary>
    private eIconType type = eIconType.card;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (isGetAnimation)
            {
                this.SkipGetAnimation();
            }
        }
    }

    // Spriteを動的生成するアトラスを使えるTypeか
    private bool CheckCreateAtlas(eIconType _type)
    {
        // Other values, including casts of 5 or 10 that no member names, return false and use the
        // serialized uiAtlas.
        switch(_type)
        {
            case eIconType.card:
            case eIconType.jewel:
            case eIconType.material:
            case eIconType.item:
                return true;
            default:
                break;
        }
        return false;
    }

	public void Initialize( UIAtlas _atlas, Transform _parent,string _spriteName, uint _days, bool _isGet, bool _isDaily = true, bool _isTodayGet = true )
    {
        atlas = _atlas;

        var spriteName = _spriteName;
        // Scrolling locks only for a reward received today; GetIconAnimation or SkipGetAnimation
        // re-enables it.
        if (_isGet && _isTodayGet)
        {
            if (getIconParent != null && scrollView != null)
            {
                scrollView.enabled = false;
            }
        }

        // A reused item hides and sinks any card from an earlier call, so a non-card reward
        // doesn't show it.
        if (menuCard != null)
        {
            menuCard.gameObject.SetActive(false);
            menuCard.UpdateDepth(-100);
        }

        this.spriteIcon.gameObject.SetActive(true);
        this.spriteBg.enabled = true;

        // アトラスを使って大きさとリソースを正しく指定
        if (CheckCreateAtlas(this.type))
        {
            if(this.type == eIconType.card)
            {
                if(menuCard == null)
                {
                    var resources = Resources.Load("Menu/Card") as GameObject;
                    this.menuCard = (Instantiate(resources) as GameObject).GetComponent<MenuCardData>();
                    Util.Attach(this.spriteBg.transform, this.menuCard.transform);
                    resources = null;
                }

                // The sprite name doubles as the card id; a non-numeric name leaves val at 0.
                ulong val = 0;
                ulong.TryParse(_spriteName, out val);


                var spriteData = _atlas.GetSprite(_spriteName);

                this.menuCard.Init(val, eSortType.None, this.atlas, _spriteName);

                // Daily rows take the atlas sprite's own width and height; other rows use a fixed
                // 108 by 136.
                if (_isDaily)
                {
                    this.menuCard.setSpriteSize = new Vector2(spriteData.width, spriteData.height);
                }
                else
                {
                    this.menuCard.setSpriteSize = new Vector2(108f, 136f);
                }
                
                this.menuCard.UpdateDepth(100);

                this.spriteIcon.gameObject.SetActive(false);
                this.spriteBg.enabled = false;
            }
            else
            {
                this.spriteIcon.atlas = atlas;
                this.spriteIcon.type = UIBasicSprite.Type.Sliced;
                this.spriteIcon.SetDimensions(96, 96);
            }
        }
        else
        {
            // Non-atlas types draw unsliced at 128 by 128 from uiAtlas, whereas jewel, material
            // and item above draw sliced at 96 by 96 from the passed atlas.
            this.spriteIcon.atlas = uiAtlas;
            this.spriteIcon.type = UIBasicSprite.Type.Simple;
            this.spriteIcon.SetDimensions(128, 128);
        }

        this.spriteIcon.spriteName = spriteName;
        this.spriteIcon.MarkAsChanged();

        if (valueDays != null)
        {
            GuardiansUtil.SetLabelM(valueDays, string.Format(UtilText.GetText("LoginBonus_Day", "{0}日目"), _days));
        }

        // A reward received today animates the stamp, one received earlier shows it at once, and
        // one not received hides it.
        if (_isGet)
        {
            if (_isTodayGet)
            {
                StartCoroutine(this.GetIconAnimation(_isDaily));
            }
            else
            {
                this.spriteItemGet.gameObject.SetActive(true);
            }
        }
        else
        {
            this.spriteItemGet.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ボーナスの種類のタイプをセット
    /// </summary>
    /// <param name="_type"></param>
    public void SetType(uint _type)
    {
        this.type = (eIconType)(int)_type;
    }



    /// <summary>
    /// 配布されたアニメーションを再生
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetIconAnimation(bool _isDaily)
    {
        // The stamp moves under getIconParent and is toggled off and on to re-enable it there, but
        // it stays invisible until the half-second wait ends.
        this.isGetAnimation = true;
        this.spriteItemGet.gameObject.SetActive(true);
        this.spriteItemGet.enabled = false;
        if (getIconParent != null)
        {
            this.spriteItemGet.transform.parent = getIconParent.transform;
            this.spriteItemGet.transform.localPosition = new Vector3(-195f, 69.7f, 0f);
            this.spriteItemGet.gameObject.SetActive(false);
            this.spriteItemGet.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(0.5f);

        // Daily stamps start at three times their size and others at one and a half times, fading
        // in over 0.2 seconds.
        var startScale = _isDaily ? 3.0f : 1.5f;
        this.spriteItemGet.gameObject.transform.localScale = new Vector3( startScale, startScale, 1f );
        this.spriteItemGet.color = new Color(1f, 1f, 1f, 0f);
        this.spriteItemGet.enabled = true;
        TweenAlpha.Begin(this.spriteItemGet.gameObject, 0.2f, 1f);
        var scale = this.spriteItemGet.gameObject.transform.localScale.x;

        float time = 0f;
        float duration = 1f;
        // Scale follows one second of frame time: from 3 it is 2 after 0.5 s. Because Lerp clamps
        // t at 1, the scale lands exactly on 1 and the loop ends.
        while (scale > 1f)
        {
            time += Time.deltaTime;
            float t = time / duration;

            scale = Mathf.Lerp(startScale, 1f, t);
            this.spriteItemGet.gameObject.transform.localScale = new Vector3( scale, scale, 1f );

            yield return null;
        }

        if(getIconParent != null && scrollView != null)
        {
            this.spriteItemGet.transform.parent = this.transform.GetChild(0);
            this.spriteItemGet.gameObject.SetActive(false);
            this.spriteItemGet.gameObject.SetActive(true);
            this.scrollView.enabled = true;
            this.isGetAnimation = false;
        }
        // The landed stamp then pulses between its size and 1.1 every half second.
        iTween.ScaleTo(this.spriteItemGet.gameObject, iTween.Hash("x", 1.1f, "y", 1.1f, "looptype", iTween.LoopType.pingPong, "time", 0.5f));
    }

    private void SkipGetAnimation()
    {
        // Jumps to the end state at full size. When getIconParent and scrollView are set, it also
        // moves back under the first child at its resting spot and restores scrolling, then starts
        // the same pulse.
        this.spriteItemGet.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        if(getIconParent != null && scrollView != null)
        {
            Util.Attach(this.transform.GetChild(0), this.spriteItemGet.transform);
            this.spriteItemGet.transform.localPosition = new Vector3(-16f, 8, 0f);
            this.spriteItemGet.gameObject.SetActive(false);
            this.spriteItemGet.gameObject.SetActive(true);
            
            this.scrollView.enabled = true;
            
            this.isGetAnimation = false;
        }

        iTween.ScaleTo(this.spriteItemGet.gameObject, iTween.Hash("x", 1.1f, "y", 1.1f, "looptype", iTween.LoopType.pingPong, "time", 0.5f));
    }
}
