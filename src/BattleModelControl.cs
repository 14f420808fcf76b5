/*
 * Drives one battle model's visuals and behaviour. Awake finds the root and the hand, waist and
 * "Hair" bones, and records the `_Color` of every renderer material. Callers then attach weapons
 * and effects to those bones, swap materials, tint and restore colours, and play clips through the
 * AnimationManager singleton. Weapon animation names are built from sex, action, weapon type and
 * combo, and sent to each equipped BattleWeaponControl. A short iTween push-back drives the guard
 * knock-back and its flag. Colour restoring relies on the recorded lists following the same
 * renderer and material order as the walk that reads them back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleModelControl : MonoBehaviour
{
    //==============================================================
    // 定数定義
    //==============================================================
    public Transform baseTrans;     // 主にキャラなどで使われているTransform
    //==============================================================
    // 変数定義
    //==============================================================
    public Transform rootTrans = null;
    public Transform rightWristTrans = null;    // モデルの右手
    public Transform leftWristTrans = null;     // モデルの左手
    public Transform WaistTrans = null;         // モデルの腰
    public Transform HeadTrans = null;          // モデルの頭
    private Animation anim = null;              // アニメーション管理クラス
    private GameObject rightWeapon = null;      // 右手の武器
    private GameObject leftWeapon = null;       // 左手の武器
    private BattleWeaponControl rightWeaponControl = null;  // 右手の武器の制御クラス
    private BattleWeaponControl leftWeaponControl = null;   // 左手の武器の制御クラス
    private Vector3 nowPosition = Vector3.zero;     // 現在の位置
    private Vector3 modelSize = Vector3.zero;       // モデルのサイズ
    private bool isGuardKnockBack = false;  // ガード後のノックバック中かフラグ

    MeshRenderer[] mesh = null;                         //local MeshRender
    List<Color> meshColors = null;                      //local MeshRender original Color

    SkinnedMeshRenderer[] skinMesh = null;              //Skin MeshRender
    List<Color> skinMeshColors = null;                  //Skin Mesh original Color
    System.Action<Collision> m_hitCallback = null;

    //==============================================================
    // プロパティ定義
    //==============================================================
    public Vector3 position
    {
        // Reads through baseTrans but writes through this.transform. Awake points baseTrans at
        // this.transform, so both refer to the same object unless baseTrans is reassigned later.
        get
        {
            return baseTrans.position;
        }
        set
        {
            this.transform.position = value;
        }
    }
    // ワールド座標上のモデル起点の位置
    public Vector3 baseWorldPosition
    {
        // The base's local position is raised by half the model height and converted to world
        // space through baseTrans itself. Example: with modelSize.y = 2, one unit is added to
        // local y before TransformPoint. modelSize is zero until SetBoxCollider runs, so until
        // then this is plain TransformPoint(localPosition).
        get
        {
            Vector3 pos = baseTrans.localPosition;
            pos.y += modelSize.y / 2;
            pos = baseTrans.TransformPoint(pos);
            return pos;
        }
    }


    //=============================================================================
    /// <summary>
    /// start awake前で初期化を行う処理
    /// 最初の１回のみ呼ばれる処理
    /// </summary>
    void Awake()
    {
        // Every wrapper below passes this Animation to the AnimationManager, so the clips live on
        // this object.
        anim = GetComponent<Animation>();
        baseTrans = this.transform;
        modelSize = Vector3.zero;
        meshColors = new List<Color>();
        skinMeshColors = new List<Color>();

        // The root bone is tried as "Root", then "root", then the model's own transform. Only a
        // direct child with that exact name counts at each step.
        rootTrans = this.transform.FindChild("Root");

        if (rootTrans == null)
        {
            rootTrans = this.transform.FindChild("root");

            if (rootTrans == null)
            {
                rootTrans = this.transform;
            }
        }

        // Bones are searched depth-first under the root. A bone that isn't found stays null, and
        // SetWeapon then skips that hand.
        rightWristTrans = GetTrans("RightWrist", this.rootTrans);
        leftWristTrans = GetTrans("LeftWrist", this.rootTrans);
        WaistTrans = GetTrans("Waist", this.rootTrans);
        HeadTrans = GetTrans("Hair", this.rootTrans);

        // Colours are recorded renderer by renderer, material by material, skipping materials
        // without `_Color`. SetOriginalColor walks in the same order, so list index k belongs to
        // the k-th coloured material met.
        mesh = this.GetComponentsInChildren<MeshRenderer>();
        if (mesh != null)
        {
            foreach (var m in mesh)
            {
                // Reading Renderer.materials gives this renderer its own material instances, so
                // tints applied later touch only this model.
                foreach (var mat in m.materials)
                {
                    if (mat.HasProperty("_Color"))
                        meshColors.Add(mat.color);
                }
            }
        }

        skinMesh = this.GetComponentsInChildren<SkinnedMeshRenderer>();
        if (skinMesh != null)
        {
            foreach (var s in skinMesh)
            {
                foreach (var mat in s.materials)
                {
                    if (mat.HasProperty("_Color"))
                        skinMeshColors.Add(mat.color);
                }
            }
        }
    }


    #region UI
    //========================================================================
    //											モデルやランダム表示
    //========================================================================

    public void SetMaterial(Material _mat)
    {
        // For each mesh renderer, only the first material is replaced, and only when its shader
        // name matches the new material's shader. The colour list is then rebuilt so restoring
        // still lines up with the current materials.
        if (mesh != null)
        {
            meshColors.Clear();

            foreach (MeshRenderer m in mesh)
            {
                if (string.Compare(_mat.shader.name, m.material.shader.name) == 0)
                    m.material = _mat;

                for (int i = 0; i < m.materials.Length; i++)
                {
                    if (m.materials[i].HasProperty("_Color"))
                        meshColors.Add(m.materials[i].color);
                }
            }
        }


        if (skinMesh != null)
        {
            skinMeshColors.Clear();

            // Skinned renderers take the same first-material swap. Their whole material array is
            // then rebuilt, so that every "Custom/RimLite2" material becomes a fresh copy from
            // NewCreateUpdateMaterial.
            foreach (SkinnedMeshRenderer s in skinMesh)
            {
                if (string.Compare(_mat.shader.name, s.material.shader.name) == 0)
                    s.material = _mat;

                // Colours are recorded from the materials as they stand before the RimLite2 copies
                // replace them.
                Material[] mats = new Material[s.materials.Length];
                for (int i = 0; i < s.materials.Length; i++)
                {
                    if (s.materials[i].HasProperty("_Color"))
                        skinMeshColors.Add(s.materials[i].color);


                    if (s.materials[i].shader.name.CompareTo("Custom/RimLite2") == 0)
                        mats[i] = NewCreateUpdateMaterial(s.materials[i]);
                    else
                        mats[i] = s.materials[i];
                }

                // The rebuilt array is assigned back in one step, because Renderer.materials
                // returns a copy and editing its elements would not change the renderer.
                s.materials = mats;
            }
        }
    }

    /// <summary>
    /// The same array goes to every renderer, and the colour lists are re-recorded from the
    /// new materials so SetOriginalColor stays in step with them.
    /// </summary>
    public void SetMaterials(Material[] mats)
    {
        if (mesh != null)
        {
            meshColors.Clear();
            foreach (MeshRenderer m in mesh)
            {
                // Every renderer gets the same array, so multi-material renderers end up with that
                // many slots.
                m.materials = mats;
                foreach (var mat in m.materials)
                {
                    if (mat.HasProperty("_Color"))
                        meshColors.Add(mat.color);
                }
            }
        }

        if (skinMesh != null)
        {
            skinMeshColors.Clear();
            foreach (SkinnedMeshRenderer s in skinMesh)
            {
                s.materials = mats;
                foreach (var mat in s.materials)
                {
                    if (mat.HasProperty("_Color"))
                        skinMeshColors.Add(mat.color);
                }
            }
        }
    }

    public Material NewCreateUpdateMaterial(Material _mat)
    {
        // Builds a new material from the shader of the same name and copies over only the name,
        // main texture, `_Alpha`, `_RimColor` and `_RimPower`. Every other property keeps the
        // shader's default. The source must have those float and colour properties for the reads
        // to return its values.
        Material newMat = new Material(Shader.Find(_mat.shader.name));
        newMat.name = _mat.name;
        newMat.SetTexture("_MainTex", _mat.mainTexture);
        newMat.SetFloat("_Alpha", _mat.GetFloat("_Alpha"));
        newMat.SetColor("_RimColor", _mat.GetColor("_RimColor"));
        newMat.SetFloat("_RimPower", _mat.GetFloat("_RimPower"));

        return newMat;
    }

    /// <summary>
    /// Depth-first pre-order search below parent; parent itself is never compared. The first match
    /// wins and ends the loop. Example: Root holds Arm, which holds RightWrist, and also a later
    /// child named RightWrist; the one under Arm is returned. With activeCheck, an inactive child
    /// is skipped together with its whole subtree.
    /// </summary>
    Transform GetTrans(string name, Transform parent, bool activeCheck = false)
    {
        Transform trans = null;
        // A leaf parent has nothing to search, so null comes back at once.
        if (parent.childCount == 0)
            return trans;

        foreach (Transform child in parent)
        {
            if (activeCheck && !child.gameObject.activeSelf)
            {
                continue;
            }

            if (child.name == name)
            {
                trans = child;
            }
            else if (child.childCount != 0)
            {
                // The recursive result overwrites trans. A miss keeps it null and the loop goes on
                // to the next sibling.
                trans = GetTrans(name, child, activeCheck);
            }

            if (trans != null)
            {
                break;
            }
        }
        return trans;
    }


    /// <summary>
    /// アタッチトランスのみ取得できる関数
    /// </summary>
    /// <param name="nodeName"></param>
    /// <returns></returns>
    public Transform GetAttachTrans(string nodeName, bool activeCheck = false)
    {
        // Searches from the model's own transform rather than rootTrans, so nodes outside the root
        // bone can be found too.
        return GetTrans(nodeName, this.transform, activeCheck);
    }

    /// <summary>
    ///	ブロックに当たり判定を設置する関数 
    /// </summary>
    /// <param name="eventDlgt"></param>
    public BoxCollider SetBoxCollider(EventDelegate eventDlgt)
    {
        // Expects a BoxCollider already on this object. Its size becomes modelSize, which shifts
        // baseWorldPosition upward by half its height.
        BoxCollider boxCol = this.gameObject.GetComponent<BoxCollider>();
        // Each call adds a new UIButton and registers the delegate on its click list.
        UIButton uiButton = this.gameObject.AddComponent<UIButton>();
        uiButton.onClick.Add(eventDlgt);
        modelSize = boxCol.size;

        return boxCol;
    }





    #endregion Sample

    //=============================================================================
    /// <summary>
    /// モーションを読み込みモデルデータに設定する
    /// </summary>
    /// <param name="motion"></param>
    public void SetAnimClip(GameObject motion)
    {
        // 現在のアニメーションを削除する
        List<string> removeList = new List<string>();
        // Names are gathered first and removed in a second loop, because removing clips while
        // enumerating the Animation would change the collection during iteration.
        foreach (AnimationState aaa in this.anim)
        {
            removeList.Add(aaa.name);
        }
        foreach (var remove in removeList)
        {
            this.anim.RemoveClip(remove);
        }

        // 追加する
        Animation motionAnim = motion.GetComponent<Animation>();
        // Every clip of the motion object's Animation is added under its own clip name. Animation
        // lookups by name elsewhere in this class therefore use those names.
        foreach (AnimationState aaa in motionAnim)
        {
            this.anim.AddClip(aaa.clip, aaa.clip.name);
        }
    }


    //=============================================================================
    /// <summary>
    /// モデルのアニメーションを再生する(アニメーションが終了するまで次の行動を止める場合)
    /// </summary>
    /// <param name="animName">再生するアニメーションの名前</param>
    public IEnumerator PlayAnimation_Wait(string animName)
    {
        // The manager's coroutine runs on this MonoBehaviour, so the wait ends early if this
        // object is disabled or destroyed.
        yield return StartCoroutine(SingletonMonoBehaviour<AnimationManager>.Instance.PlayAnim_Wait(anim, animName));
    }

    //=============================================================================
    /// <summary>
    /// モデルのアニメーションを再生する
    /// </summary>
    /// <param name="animName">再生するアニメーションの名前</param>
    /// <param name="animSpeed">アニメーションの再生速度</param>
    /// <param name="wrapMode">アニメーション終了時の動作</param>
    public void PlayAnimation(string animName, float animSpeed = 1.0f, WrapMode wrapMode = WrapMode.Default)
    {
        // Speed and wrap mode go to the manager unchanged. WrapMode.Default leaves the choice to
        // the clip's own setting.
        SingletonMonoBehaviour<AnimationManager>.Instance.PlayAnim(anim, animName, animSpeed, wrapMode);
    }

    public void PlayCrossFadeAnimation(string animName, float animSpeed = 1.0f, bool roop = false)
    {
        // Only the name and speed are passed to the manager.
        SingletonMonoBehaviour<AnimationManager>.Instance.PlayCrossFadeAnim(anim, animName, animSpeed);
    }

    public void PlayQueuedAnimation(string animName, float animSpeed = 1.0f, bool roop = false)
    {
        // The clip is handed to the manager's queued play, with the same name-and-speed arguments
        // as the cross-fade call.
        SingletonMonoBehaviour<AnimationManager>.Instance.PlayQueuedAnim(anim, animName, animSpeed);
    }

    //=============================================================================
    /// <summary>
    /// モデルのアニメーションを逆再生する(アニメーションが終了するまで次の戦闘を止める場合)
    /// </summary>
    /// <param name="animName">再生するアニメーションの名前</param>
    public IEnumerator ReversePlayAnimation_Wait(string animName)
    {
        yield return StartCoroutine(SingletonMonoBehaviour<AnimationManager>.Instance.ReversePlayAnim_Wait(anim, animName));
    }

    //=============================================================================
    /// <summary>
    /// モデルのアニメーションを逆再生する
    /// </summary>
    /// <param name="animName">再生するアニメーションの名前</param>
    public void ReversePlayAnimation(string animName)
    {
        // Reverse playback is always requested at speed 1.0. Callers' speed choices never reach
        // this path.
        SingletonMonoBehaviour<AnimationManager>.Instance.ReversePlayAnim(anim, animName, 1.0f);
    }

    //=============================================================================
    /// <summary>
    /// モデルのアニメーションを逆再生する
    /// </summary>
    /// <param name="animName">再生するアニメーションの名前</param>
    public void ReversePlayQueuedAnim(string animName)
    {
        SingletonMonoBehaviour<AnimationManager>.Instance.ReversePlayQueuedAnim(anim, animName, 1.0f);
    }

    //=============================================================================
    /// <summary>
    /// モデルのアニメーションが再生中かチェックする
    /// </summary>
    /// <param name="animName">チェックするアニメーションの名前</param>
    /// <returns>再生:true 停止:false</returns>
    public bool CheckIsPlayingAnim(string animName)
    {
        // The guard knock-back is an iTween move, not a clip, so its "playing" state comes from
        // isGuardKnockBack instead of the Animation.
        if (Configuration.GURAD_KNOCK_BACK_STR == animName)
        {
            // ガード後のノックバック中の場合、必ずアニメーション中ということにする
            return isGuardKnockBack;
        }
        else
        {
            return SingletonMonoBehaviour<AnimationManager>.Instance.CheckIsPlayingAnim(anim, animName);
        }
    }

    //=============================================================================
    /// <summary>
    /// モデルのアニメーションを停止する
    /// </summary>
    /// <param name="animName">停止するアニメーションの名前 指定が無い場合は再生中の全てのアニメーションを停止する</param>
    public void StopAnimation(string animName = "")
    {
        // The empty-string default is passed through to the manager's StopAnim.
        SingletonMonoBehaviour<AnimationManager>.Instance.StopAnim(anim, animName);
    }

    //=============================================================================
    /// <summary>
    /// モデルのアニメーションの時間を取得する
    /// </summary>
    /// <param name="animName">再生するアニメーションの名前</param>
    /// <returns></returns>
    public float GetAnimTime(string animName)
    {
        return SingletonMonoBehaviour<AnimationManager>.Instance.GetAnimTime(anim, animName);
    }

    //=============================================================================
    /// <summary>
    /// モデルのアニメーションの再生速度を変更する
    /// </summary>
    /// <param name="animName"></param>
    /// <param name="animSpeed"></param>
    public void ChangeAnimSpeed(string animName, float animSpeed)
    {
        SingletonMonoBehaviour<AnimationManager>.Instance.ChangeAnimSpeed(anim, animName, animSpeed);
    }

    public void PauseAnim()
    {
        SingletonMonoBehaviour<AnimationManager>.Instance.Pause(anim);
    }

    public void ResumeAnim()
    {
        SingletonMonoBehaviour<AnimationManager>.Instance.Resum(anim);
    }

    public bool IsPauseAnim()
    {
        return SingletonMonoBehaviour<AnimationManager>.Instance.IsPause(anim);
    }

    //=============================================================================
    /// <summary>
    /// モデルのガードノックバック処理
    /// </summary>
    public void KnockBack()
    {
        // The start position is fixed here so that each tween update places the model from this
        // point, not from wherever the last frame left it.
        isGuardKnockBack = true;
        nowPosition = this.transform.position;

        // Tweens a value from 0 to 0.2 over 0.1 seconds. Each step calls KnockBackUpdate, and
        // BackEnd runs on completion.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 0.2f, "time", 0.1f, "easeType", "easeOutQuad", "loopType",
                        "none", "delay", 0.0f, "onupdate", "KnockBackUpdate", "onupdatetarget", this.gameObject,
                        "oncomplete", "BackEnd", "oncompletetarget", this.gameObject));
    }

    //=============================================================================
    /// <summary>
    /// モデルのガードノックバックの移動更新処理
    /// </summary>
    private void KnockBackUpdate(float value)
    {
        // Example: forward = (0,0,1) and value = 0.2 give move = (0,0,-0.2), so the model ends 0.2
        // units behind nowPosition.
        Vector3 move = -this.transform.forward * value;
        this.transform.position = nowPosition + move;
    }

    //=============================================================================
    /// <summary>
    /// モデルのガードノックバックが終了時の処理
    /// </summary>
    private void BackEnd()
    {
        // The return tween runs 0.2 back to 0 over 0.1 seconds, through the same update, so the
        // model ends at nowPosition again.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.2f, "to", 0.0f, "time", 0.1f, "easeType", "easeInQuad", "loopType",
                        "none", "delay", 0.0f, "onupdate", "KnockBackUpdate", "onupdatetarget", this.gameObject));
        // The flag clears as soon as the return tween starts, not when it ends. CheckIsPlayingAnim
        // therefore reports the knock-back finished about 0.1 seconds before the model is back in
        // place.
        isGuardKnockBack = false;
    }

    //=============================================================================
    /// <summary>
    /// モデルの武器をセットする
    /// </summary>
    /// <param name="rightWeaponObj"></param>
    /// <param name="leftWeaponObj"></param>
    public void SetWeapon(GameObject rightWeaponObj, GameObject leftWeaponObj)
    {
        // 武器削除
        this.DeleteWeapon();

        // 右手武器を装着する
        if (rightWristTrans != null && rightWeaponObj != null)
        {
            // The local rotation is saved before reparenting, because setting parent keeps the
            // world pose and would overwrite the object's local angles.
            Vector3 eular = rightWeaponObj.transform.localEulerAngles;

            //==============================================================
            // 右手武器
            //==============================================================
            this.rightWeapon = rightWeaponObj;
            this.rightWeapon.SetActive(true);
            Transform rTrans = rightWeapon.transform;
            // After this the weapon follows the wrist bone. Position is snapped to the bone, the
            // saved angles are reapplied and scale is forced to one.
            rTrans.parent = this.rightWristTrans;           //Parentを変える
            rTrans.localPosition = Vector3.zero;            //Posをあわせる
            rTrans.localEulerAngles = eular;                //ブレンダーで設定した角度
            rTrans.localScale = Vector3.one;                //サイズ変更
            // The weapon's BattleWeaponControl, if present, receives every weapon animation,
            // collision and guard call below.
            rightWeaponControl = rightWeapon.GetComponent<BattleWeaponControl>();
        }
        else
        {
            // Without a wrist bone or weapon object, only the control is cleared. rightWeapon
            // keeps referring to the previous object, which DeleteWeapon has already hidden.
            rightWeaponControl = null;
        }

        // 左手武器を装着する
        if (leftWristTrans != null && leftWeaponObj != null)
        {
            Vector3 eular = leftWeaponObj.transform.localEulerAngles;

            //==============================================================
            // 左手武器
            //==============================================================
            this.leftWeapon = leftWeaponObj;
            this.leftWeapon.SetActive(true);
            Transform lTrans = leftWeapon.transform;
            lTrans.parent = this.leftWristTrans;           //Parentを変える
            lTrans.localPosition = Vector3.zero;            //Posをあわせる
            lTrans.localEulerAngles = eular;                //ブレンダーで設定した角度
            lTrans.localScale = Vector3.one;                //サイズ変更
            leftWeaponControl = leftWeapon.GetComponent<BattleWeaponControl>();
        }
        else
        {
            // Same rule as the right hand: the control is cleared and leftWeapon keeps its earlier
            // object.
            leftWeaponControl = null;
        }
    }

    //=============================================================================
    /// <summary>
    /// モデルの武器を削除する
    /// </summary>
    public void DeleteWeapon()
    {
        if (this.rightWeapon != null)
        {
            this.rightWeapon.SetActive(false);
        }
        if (this.leftWeapon != null)
        {
            this.leftWeapon.SetActive(false);
        }
    }

    /// <summary>
    /// sexCd and animCd are concatenated as-is, so animCd contributes its enum member name. Type
    /// and combo are padded to two digits. Example: sexCd 1, atk, type 3, combo 2 give
    /// "wp_1_atk_03001_02".
    /// </summary>
    private string CreateWeaponAnimName(byte sexCd, Configuration.eActionCd animCd, byte weapoType, int motionCombo)
    {
        string motionName = "wp_" + sexCd + "_" + animCd + "_" + weapoType.ToString("00") + "001" + "_" + motionCombo.ToString("00");

        return motionName;
    }

    public void WeaponCollisionDetectionOn()
    {
        // Each hand is handled independently, so a single-weapon model still gets its collision
        // toggled.
        if (this.rightWeaponControl != null)
        {
            this.rightWeaponControl.WeaponCollisionDetectionOn();
        }

        if (this.leftWeaponControl != null)
        {
            this.leftWeaponControl.WeaponCollisionDetectionOn();
        }
    }

    public void WeaponCollisionDetectionOff()
    {
        if (this.rightWeaponControl != null)
        {
            this.rightWeaponControl.WeaponCollisionDetectionOff();
        }

        if (this.leftWeaponControl != null)
        {
            this.leftWeaponControl.WeaponCollisionDetectionOff();
        }
    }

    //=============================================================================
    /// <summary>
    /// モデルの武器のアニメーションを再生する
    /// </summary>
    /// <param name="sexCd"></param>
    /// <param name="animCd"></param>
    /// <param name="weapoType"></param>
    /// <param name="motionCombo"></param>
    /// <param name="animspeed"></param>
    /// <param name="wrapMode"></param>
    public void PlayWeaponAnim(byte sexCd, Configuration.eActionCd animCd, byte weapoType, int motionCombo, float animspeed = 1.0f, WrapMode wrapMode = WrapMode.Once)
    {
        // Both hands get the same clip name, speed and wrap mode. A hand without a control is
        // skipped.
        string motionName = this.CreateWeaponAnimName(sexCd, animCd, weapoType, motionCombo);

        if (this.rightWeaponControl != null)
        {
            this.rightWeaponControl.PlayAnimation(motionName, animspeed, wrapMode);
        }
        if (this.leftWeaponControl != null)
        {
            this.leftWeaponControl.PlayAnimation(motionName, animspeed, wrapMode);
        }
    }

    //=============================================================================
    /// <summary>
    /// モデルの武器のアニメーションの再生速度を変更する
    /// </summary>
    /// <param name="animSpeed"></param>
    /// <param name="sexCd"></param>
    /// <param name="animCd"></param>
    /// <param name="weapoType"></param>
    /// <param name="motionCombo"></param>
    /// <param name="wrapMode"></param>
    public void ChangeWeaponAnimSpeed(float animSpeed, byte sexCd, Configuration.eActionCd animCd, byte weapoType, int motionCombo, WrapMode wrapMode = WrapMode.Once)
    {
        // The name must be built from the same sex, action, type and combo values as the
        // PlayWeaponAnim call it should affect. wrapMode is not forwarded.
        string motionName = this.CreateWeaponAnimName(sexCd, animCd, weapoType, motionCombo);

        if (this.rightWeaponControl != null)
        {
            this.rightWeaponControl.ChangeAnimSpeed(motionName, animSpeed);
        }
        if (this.leftWeaponControl != null)
        {
            this.leftWeaponControl.ChangeAnimSpeed(motionName, animSpeed);
        }
    }

    //=============================================================================
    /// <summary>
    /// モデルの武器のアニメーションを停止する
    /// </summary>
    /// <param name="sexCd"></param>
    /// <param name="animCd"></param>
    /// <param name="weapoType"></param>
    /// <param name="motionCombo"></param>
    public void StopWeaponAnimation(byte sexCd, Configuration.eActionCd animCd, byte weapoType, int motionCombo)
    {
        // Only the clip with this exact built name is stopped on each weapon.
        string motionName = this.CreateWeaponAnimName(sexCd, animCd, weapoType, motionCombo);

        if (this.rightWeaponControl != null)
        {
            this.rightWeaponControl.StopAnimation(motionName);
        }
        if (this.leftWeaponControl != null)
        {
            this.leftWeaponControl.StopAnimation(motionName);
        }
    }

    public void StopWeaponAnimation()
    {
        if (this.rightWeaponControl != null)
        {
            // Each weapon gets an empty name instead of a specific clip name.
            this.rightWeaponControl.StopAnimation(string.Empty);
        }
        if (this.leftWeaponControl != null)
        {
            this.leftWeaponControl.StopAnimation(string.Empty);
        }
    }

    public void SetWeaponStopGuardCallback(System.Action callback) {
        // Each equipped weapon receives the callback; a missing weapon is skipped.
        if (this.rightWeaponControl != null)
        {
            this.rightWeaponControl.SetStopGuardCallback( callback );
        }
        if (this.leftWeaponControl != null)
        {
            this.leftWeaponControl.SetStopGuardCallback( callback );
        }
    }

    //=============================================================================
    /// <summary>
    /// モデルのエフェクトセット
    /// </summary>
    /// <param name="effect"></param>
    /// <param name="partsName"></param>
    /// <param name="offset"></param>
    public void SetEffect(GameObject effect, string partsName, Vector3 offset)
    {
        if (effect != null)
        {
            Transform effectTrans = effect.transform;
            // Only active nodes under the root are searched, so a hidden part is passed over. With
            // no match, the effect is attached to the model itself.
            Transform parentTrans = this.GetTrans(partsName, this.rootTrans, true);
            if (parentTrans == null)
            {
                parentTrans = this.transform;
            }
            effectTrans.parent = parentTrans;
            // offset is in the parent's local space, and rotation is reset to match the parent's.
            effectTrans.localPosition = offset;
            effectTrans.localEulerAngles = Vector3.zero;
            effectTrans.localScale = effectTrans.transform.localScale;

        }
    }

    public void SetTexutuerOffset(string matName, Vector2 offset)
    {
        // Every material whose name equals matName exactly, on either kind of renderer, gets the
        // new main-texture offset.
        if (mesh != null)
        {
            foreach (MeshRenderer m in mesh)
            {
                foreach (var mat in m.materials)
                {
                    if (mat.name == matName)
                    {
                        mat.mainTextureOffset = offset;
                    }
                }
            }
        }

        if (skinMesh != null)
        {
            foreach (SkinnedMeshRenderer s in skinMesh)
            {
                foreach (var mat in s.materials)
                {
                    if (mat.name == matName)
                    {
                        mat.mainTextureOffset = offset;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Tints every material that has `_Color` on both renderer kinds. The recorded lists are left
    /// untouched, so SetOriginalColor can undo the tint.
    /// </summary>
    public void SetColor(Color color)
    {
        if (mesh != null)
        {
            foreach (MeshRenderer m in mesh)
            {
                foreach (var mat in m.materials)
                {
                    if (mat.HasProperty("_Color"))
                        mat.SetColor("_Color", color);
                }
            }
        }

        if (skinMesh != null)
        {
            foreach (SkinnedMeshRenderer s in skinMesh)
            {
                foreach (var mat in s.materials)
                {
                    if (mat.HasProperty("_Color"))
                        mat.SetColor("_Color", color);
                }
            }
        }
    }

    public void SetOriginalColor()
    {
        if (mesh != null)
        {
            // i advances only for materials with `_Color`, mirroring the recording walk. Example:
            // renderer A with two coloured materials and renderer B with one use indices 0, 1 and
            // 2.
            int i = 0;
            foreach (MeshRenderer m in mesh)
            {
                foreach (var mat in m.materials)
                {
                    if (mat.HasProperty("_Color"))
                    {
                        mat.SetColor("_Color", meshColors[i]);
                        i++;
                    }
                }
            }
        }

        if (skinMesh != null)
        {
            // The skinned list keeps its own counter from 0, because it was recorded separately
            // from the mesh list.
            int i = 0;
            foreach (SkinnedMeshRenderer s in skinMesh)
            {
                foreach (var mat in s.materials)
                {
                    if (mat.HasProperty("_Color"))
                    {
                        mat.SetColor("_Color", skinMeshColors[i]);
                        i++;
                    }
                }
            }
        }
    }

    public void SetColliderHitCallback(System.Action<Collision> hitCallback) {
        // Only one callback is kept; a new call replaces the old, and null stops forwarding.
        m_hitCallback = hitCallback;
    }

    /// <summary>
    /// Unity calls this when this object's collider or rigidbody begins touching another. The
    /// Collision is passed straight on.
    /// </summary>
    void OnCollisionEnter(Collision collider) {
        if (m_hitCallback != null) {
            m_hitCallback(collider);
        }
    }
}
