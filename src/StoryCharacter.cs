/*
 * Shows one story character, either as a static atlas sprite or as a Spine animation. A
 * TweenPosition slides it in and out, and the character switches between emotion, talk and idle
 * animations. Init picks the mode from the sign of loop: a negative value uses the sprite and
 * hides the Spine object, otherwise Spine plays an Idle_ animation and the sprite is hidden. A
 * shared completion action sets loadEndSpine, then either plays the slide-in tween or calls back
 * at once. Update keeps the Spine materials drawn just above the background texture.
 */
using UnityEngine;
using System;

public class StoryCharacter : MonoBehaviour
{
	[Header("---Sprite"),SerializeField]
    private UISprite sprite;			//キャラ用スプライト
	[Header("---SpinCntrol"),SerializeField]
    private SpineControl spineCtrl;		//SpinCntrol用
	[Header("---アニメーション用TweenPosition"),SerializeField]
    private TweenPosition tweenPos;		//キャラの移動や表示を管理

	private int					m_charaId;
    private Story.eWayType		m_wayType;
    private string				m_animBaseName;
    private Vector2				m_displayPos = Vector2.zero;
    public Story.ePosition CharaPosition{ get; set;}	//立ち位置情報

    public UITexture texture { get; set;}	//背景テクスチャ
    public bool loadEndSpine { get; set;}	//Spineのロードが終了したか

    void Start()
    {
        loadEndSpine = false;
    }

    void Update()
    {
        // Each frame, the Spine materials get the texture's render queue plus one so the character
        // draws over the background. Nothing happens until texture is set and has a draw call.
        if(texture  != null && texture.drawCall != null )
        {
            if( spineCtrl.gameObject.activeInHierarchy )
            {
                var target = spineCtrl.GetComponent<Renderer>();
                if(target.sharedMaterials != null)
                {
                    foreach(var m in target.sharedMaterials)
                    {
                        if(m != null)
                        {
                            m.renderQueue = texture.drawCall.renderQueue + 1;
                        }
                    }

                }
            }
        }
    }

    public void Init(Vector2 dPos, float startX, int charaId,string animBaseName, int loop, Story.ePosition pos, Story.eWayType wType, float animTime, System.Action callback = null)
    {
        // A positive loop makes the Spine idle loop, zero plays it once, and a negative value
        // selects sprite mode below.
        bool isLoop = loop > 0;
        m_displayPos = dPos;
        m_charaId = charaId;
        m_animBaseName = animBaseName;
        m_wayType = wType;
        CharaPosition = pos;

        loadEndSpine=false;

        switch (m_wayType) 
        {
        // Left starts at minus startX and Right at startX, both at the display height, and each
        // tweens to the display position. Other way types are placed directly.
        case Story.eWayType.Left:
            tweenPos.from = new Vector3(-startX, m_displayPos.y, 0);
            break;
        case Story.eWayType.Right:
            tweenPos.from = new Vector3(startX, m_displayPos.y, 0);
            break;
        default:
            transform.localPosition = new Vector3(m_displayPos.x, m_displayPos.y, 0);
            break;
        }

        tweenPos.to = new Vector3(m_displayPos.x, m_displayPos.y, 0);
        tweenPos.duration = animTime;

        //コールバックとして登録
        Action cb = ()=>{
            loadEndSpine = true;
            switch (m_wayType){
            case Story.eWayType.Left:
            case Story.eWayType.Right:
                // For sliding entries, the caller's callback waits until the slide-in tween
                // finishes.
                tweenPos.onFinished.Add(new EventDelegate(()=>{
                    if(callback != null)
                    {
                        callback();
                    }
                }));
                tweenPos.PlayForward();
                break;
            default:
                if(callback != null)
                {
                    callback();
                }
                break;
            }
        };

        // In sprite mode, cb runs right away without waiting for the atlas request. The atlas
        // handler reads texture.depth, so texture must be set by the time the atlas arrives.
        if(loop < 0){
            GuardiansStoryUtil.GetCharaAtlas(charaId, (atlas)=>{
                sprite.atlas = atlas;
                sprite.spriteName = m_animBaseName;
                sprite.depth = texture.depth + 1;
            });
            cb();
            spineCtrl.gameObject.SetActive(false);
        }else{
            // In Spine mode, cb runs whenever SpineControl.Init invokes it, so the slide-in waits
            // for that call.
            spineCtrl.Init(charaId, "Idle_" + m_animBaseName, isLoop, cb);
            sprite.gameObject.SetActive(false);
        }
    }

    public void Exit( Action callback = null )
    {
        switch (m_wayType) {
        case Story.eWayType.Left:
        case Story.eWayType.Right:
            // Earlier finish handlers, including the one added by Init, are cleared so that only
            // this exit callback runs when the reversed tween ends.
            tweenPos.onFinished.Clear();
            tweenPos.onFinished.Add (new EventDelegate (() => {
                if( callback != null){
                    callback();
                }
            }));
            tweenPos.PlayReverse();
            break;
        default:
            if( callback != null ){
                callback();
            }
            break;
        }
    }

    public void Emotion( string animBaseName, int loop, System.Action callback = null )
    {
        m_animBaseName = animBaseName;

        // In sprite mode, the sprite switches to the new name once the atlas arrives, and the
        // callback runs from there.
        if(loop < 0){
            GuardiansStoryUtil.GetCharaAtlas(m_charaId, (atlas)=>{
                sprite.atlas = atlas;
                sprite.spriteName = m_animBaseName;
                if( callback != null ){ callback(); }
            });
        }else{
            // The name normal goes straight to idle. Other names play name_emotion, and its
            // completion handler returns to idle before calling back.
            if(m_animBaseName.Equals("normal")){
                Idle();
                if( callback != null ){ callback(); }
            }else{
                spineCtrl.ChangeAnim(m_animBaseName + "_emotion", false, false, ()=>{
                    Idle();
                    if( callback != null ) { callback(); }
                });
            }
        }
        
    }

    public void Talk()
    {
        // Talk and Idle do nothing while the Spine object is inactive, which is the case in sprite
        // mode.
        if(spineCtrl.gameObject.activeSelf)
        {
            // The name normal talks with Idle_talkA, and other names use name_talk.
            if(m_animBaseName.Equals("normal")){
                spineCtrl.ChangeAnim("Idle_talkA", true, false, null);
            }else{
                spineCtrl.ChangeAnim(m_animBaseName + "_talk", true, false, null);
            }
        }
    }

    public void Idle()
    {
        if(spineCtrl.gameObject.activeSelf)
        {
            spineCtrl.ChangeAnim("Idle_" + m_animBaseName,  true, false, null);
        }
    }

    public void SetAnimationTime(float time)
    {
        tweenPos.duration = time;
    }
}
