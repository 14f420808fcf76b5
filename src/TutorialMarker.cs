/*
 * Tutorial pointer that shows one of three hints: a tapping marker with optional text and effect,
 * a marker sliding beside a stretching arrow, or a press pose. Create instantiates the prefab; the
 * overload with a position also hands it to Attach on a shared UI Root, made once and kept in
 * static sRoot, then sets its position. StartTouch, StartSwipe and Press each hide the other
 * hints' objects, reset the transforms they use, then set rotation, flip and offsets for the
 * direction; touch, and swipe for Up and Left, start looping tweens that ignore time scale.
 * StopAnim stops the tweens on markerObj.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialMarker : MonoBehaviour {

	[SerializeField]
	GameObject markerObj;	//軌道の間で動くマーカーオブジェクト
	[SerializeField]
	GameObject markerMoveTargetObj;	//シーケンスで動くときの移動先のMarkerTarget

    [Header("---タッチ誘導")]
    [SerializeField]
	GameObject touchTextObj;	//「タッチ」の文言
	[SerializeField]
	ParticleSystem taouchEff;


    [Header("---スワイプ")]
    [SerializeField]
    UISprite arrowSpr;

    [Header("---プレス")]
    [SerializeField]
    GameObject pressObj;
    [SerializeField]
    UISprite pressSor;

    static GameObject sRoot = null;


	public enum eDirection{
		Up,
		Down,
		Left,
		Right,
	}

    /// <summary>
    /// Returns a marker with no parent at the prefab's own position; the overload with a position
    /// places it under the shared marker root.
    /// </summary>
    public static TutorialMarker Create()
    {
        var res = CreateObject();
        return res;
    }

    public static TutorialMarker Create(Vector3 pos)
    {
        if(null == sRoot)
        {
            var prefab = Resources.Load("UI/UI Root", typeof(GameObject));
            sRoot = Object.Instantiate(prefab) as GameObject;
            sRoot.name = "UI Root(Marker)";
        }
        var res = CreateObject();
        sRoot.Attach(res.gameObject);
        res.Initialize(pos);
        return res;
    }

    private static TutorialMarker CreateObject()
    {
        var prefab = Resources.Load("Tutorial/TutorialMarker", typeof(GameObject));
        var obj = Object.Instantiate(prefab) as GameObject;
        var res = obj.GetComponent<TutorialMarker>();
        return res;
    }

    private void Initialize(Vector3 pos)
    {
        this.gameObject.transform.position = pos;
    }

    private void OnDestoroy()
    {
        UnityEngine.Object.Destroy(sRoot);
    }

	public void StopAnim(){
		iTween.Stop (markerObj);
	}

	//---タップ誘導系入り口---
	public void StartTouch(eDirection dir = eDirection.Down,bool touchTextActive = true, bool effect = true){
        arrowSpr.gameObject.SetActive(false);
        pressObj.gameObject.SetActive(false);
        taouchEff.gameObject.SetActive(true);
		// Cleared here since StartSwipe moves this target for Up and Left.
		markerMoveTargetObj.transform.localPosition = Vector3.zero;

        var sprite = markerObj.GetComponent<UISprite>();
		// Scale and flip are reset first because only Left and Right set the flip, and the scale
		// tween below leaves markerObj shrunk.
		markerObj.transform.localScale = Vector3.one;
		sprite.flip = UIBasicSprite.Flip.Nothing;
        switch (dir){
		case eDirection.Up:
			markerObj.transform.localEulerAngles = new Vector3(0f,0f,-20f);
            taouchEff.transform.localPosition = new Vector3(13f,57f);
			break;
		case eDirection.Down:
			markerObj.transform.localEulerAngles = new Vector3(0f,0f,160f);
            taouchEff.transform.localPosition = new Vector3(-12f,-53f);
            break;
		case eDirection.Left:
			markerObj.transform.localEulerAngles = new Vector3(0f,0f,100f);
            taouchEff.transform.localPosition = new Vector3(-73f,0f);
            sprite.flip = UIBasicSprite.Flip.Horizontally;
            break;
		case eDirection.Right:
			markerObj.transform.localEulerAngles = new Vector3(0f,0f,-100f);
            taouchEff.transform.localPosition = new Vector3(73f,-22f);
            sprite.flip = UIBasicSprite.Flip.Horizontally;
                break;
		}
        touchTextObj.SetActive(touchTextActive);
        taouchEff.Clear();
        // Loops the marker's scale from 1 down to 0.7 every 0.7 seconds; when the tween starts,
        // iTween sends StartTouchAnimCall to this object with effect as its argument.
        iTween.ScaleTo(markerObj, iTween.Hash(
			"x", 0.7f, "y", 0.7f, "time", 0.7f, "easetype",
			"easeOutQuad", "looptype", iTween.LoopType.loop, "ignoretimescale", true,
            "onstarttarget", this.gameObject, "onstart", "StartTouchAnimCall", "onstartparams", effect
		));
    }

    void StartTouchAnimCall(bool effect)
    {
        StartCoroutine(_StartTouchAnimCall(effect));
    }

    /// <summary>
    /// Clears the effect 0.2 seconds after the tween starts and replays it only if effect is true,
    /// so with effect false it stays cleared; unlike the tween, this wait follows Time.timeScale.
    /// </summary>
    IEnumerator _StartTouchAnimCall(bool effect)
    {
        yield return new WaitForSeconds(0.2f);
        taouchEff.Clear();
        if(effect)
        {
            taouchEff.Play();
        }
    }

	public void StartSwipe(eDirection dir = eDirection.Up){
		touchTextObj.SetActive(false);
		taouchEff.gameObject.SetActive(false);
        pressObj.gameObject.SetActive(false);
        arrowSpr.gameObject.SetActive(true);

        markerMoveTargetObj.transform.localPosition = Vector3.zero;

		markerObj.transform.localScale = Vector3.one;
		arrowSpr.transform.localScale = Vector3.one;
		arrowSpr.transform.localRotation = Quaternion.identity;

        
        // Only Up and Left start tweens; for Down and Right the marker and arrow are reset and the
        // arrow shown, but nothing new is animated.
        switch (dir){
            case eDirection.Up:
                markerObj.transform.localEulerAngles = new Vector3(0f,0f,100f);
                markerMoveTargetObj.transform.localPosition = new Vector3(90f,30f,0f);
                arrowSpr.pivot = UIWidget.Pivot.Bottom;
                markerObj.transform.localPosition = Vector3.zero;
				// Moves the marker from its origin to local y 100 over 0.8 seconds, looping, while
				// the bottom-pivoted arrow stretches to 1.6 times its height on the same timing.
				iTween.MoveTo(markerObj, iTween.Hash(
                    "y", 100f, "time", 0.8f, "easetype", 
                    "easeOutQuad", "looptype", iTween.LoopType.loop,"islocal", true, "ignoretimescale", true
                ));
				iTween.ScaleTo(arrowSpr.gameObject, iTween.Hash(
                    "y", 1.6f, "time", 0.8f, "easetype", 
                    "easeOutQuad", "looptype", iTween.LoopType.loop, "ignoretimescale", true
                ));
                break;
            case eDirection.Down:
                break;
            case eDirection.Left:
                markerObj.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                markerMoveTargetObj.transform.localPosition = new Vector3(100f, 0f, 0f);
                arrowSpr.pivot = UIWidget.Pivot.Center;
                arrowSpr.pivot = UIWidget.Pivot.Bottom;
                arrowSpr.transform.localPosition = new Vector3(120f, 80f, 0f);
                // Set in world space, unlike the local reset above: a 90-degree turn about z
                // points the arrow's height toward negative x, the way the marker slides to local
                // x -250.
                arrowSpr.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
                markerObj.transform.localPosition = Vector3.zero;
                iTween.MoveTo(markerObj, iTween.Hash(
                    "x", -250f, "time", 0.8f, "easetype",
                    "easeOutQuad", "looptype", iTween.LoopType.loop, "islocal", true, "ignoretimescale", true
                ));
                iTween.ScaleTo(arrowSpr.gameObject, iTween.Hash(
                    "y", 1.6f, "time", 0.8f, "easetype",
                    "easeOutQuad", "looptype", iTween.LoopType.loop, "ignoretimescale", true
                ));
                break;
            case eDirection.Right:
                break;
		}
	}

    public void Press(eDirection dir = eDirection.Down)
    {
        // Only Press deactivates the move target; the other hints reset its position without
        // changing whether it is active.
        markerMoveTargetObj.SetActive(false);

        arrowSpr.gameObject.SetActive(false);
        touchTextObj.SetActive(false);
        taouchEff.gameObject.SetActive(false);
        pressObj.gameObject.SetActive(true);

        markerMoveTargetObj.transform.localPosition = Vector3.zero;

        pressObj.transform.localScale = Vector3.one;
        pressSor.flip = UIBasicSprite.Flip.Nothing;
        // Press starts no tween and only orients the press object; Left keeps whatever rotation an
        // earlier Press left.
        switch (dir)
        {
            case eDirection.Up:
                pressObj.transform.localEulerAngles = new Vector3(0f, 0f, -20f);
                break;
            case eDirection.Down:
                pressObj.transform.localEulerAngles = new Vector3(0f, 0f, 160f);
                break;
            case eDirection.Left:
                break;
            case eDirection.Right:
                pressObj.transform.localEulerAngles = new Vector3(0f, 0f, -100f);
                pressSor.flip = UIBasicSprite.Flip.Horizontally;
                break;
        }
    }
}
