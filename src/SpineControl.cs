/*
 * Drives the SkeletonAnimation on the same object. Each Init variant starts a coroutine that loads
 * skeleton data. Its callback stores the resource key and passes the data to SetSkeletonData,
 * which starts the first animation and then calls the caller's callback. ChangeAnim stores an end
 * callback, which CompleteDelegate fires when the animation completes. The stored key lets
 * OnDestroy release the loaded resource. The remaining methods adjust playback speed, flip and
 * render queue.
 */
using UnityEngine;
using System;

/// <summary>
/// スパイン画像の制御
/// </summary>
[RequireComponent(typeof(SkeletonAnimation))]
public class SpineControl : MonoBehaviour
{
	private SkeletonAnimation mSkeleton;
	private MeshRenderer mMeshRenderer;
	private UIPanel mPanel;
	/// <summary>
	/// Set by each ChangeAnim call and invoked by CompleteDelegate whenever the current animation
	/// completes.
	/// </summary>
	private System.Action mEndCallback;
	
	/// <summary>
	/// The m spine key.
	/// </summary>
	private ulong mSpineKey;
	
	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		mSkeleton = GetComponent<SkeletonAnimation>();
		mMeshRenderer = GetComponent<MeshRenderer>();
		
		// A key of 0 means no loaded resource is held, so OnDestroy skips Unload.
		mSpineKey = 0;
	}
	
	/// <summary>
	/// 開放処理
	/// </summary>
	private void OnDestroy()
	{
		mSkeleton.skeletonDataAsset = null;
		mSkeleton = null;
		
		// The resource is released only when a load actually stored a key.
		if(mSpineKey != 0)
		{
			ResourcesLoad.Unload(mSpineKey);
			mSpineKey = 0;
		}
	}

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(int id, string startAnimName, bool loopFlag = false, System.Action loadEndCallback = null)
    {
        // Loading is asynchronous, so this returns at once. The skeleton is set and the callback
        // runs only when the coroutine delivers the data.
        StartCoroutine(ResourcesLoad.LoadStoryChara(id, (key, skeleton) => 
        {
            mSpineKey = key;
            SetSkeletonData(skeleton, startAnimName, loopFlag, loadEndCallback);
        }));
    }

	/// <summary>
	/// 小さいスパインを初期化する
	/// </summary>
	public void InitSD(int id, string startAnimName, bool loopFlag, System.Action loadEndCallback)
	{
		StartCoroutine(ResourcesLoad.LoadStoryCharaSD(id, (key, skeleton) => 
		{
			mSpineKey = key;
            SetSkeletonData(skeleton, startAnimName, loopFlag, loadEndCallback);
		}));
	}

	/// <summary>
	/// WD用の初期化
	/// </summary>
	public void InitWD(int _id, string _startAnimName, bool _isLoop, System.Action _loadEndCallback)
	{
		StartCoroutine(ResourcesLoad.LoadCharaWD(_id, (key, _skeleton) =>
		{
			mSpineKey = key;
			SetSkeletonData(_skeleton, _startAnimName, _isLoop, _loadEndCallback);
		}));
	}

    /// <summary>
    /// スパインを設定する
    /// </summary>
    /// <param name="skeleton">スパインのData</param>
    /// <param name="startAnimName">ループアニメーションの名前</param>
    private void SetSkeletonData(SkeletonDataAsset skeleton, string startAnimName, bool loopFlag = false, System.Action loadEndCallback = null)
    {
        mSkeleton.skeletonDataAsset = skeleton;
        // An empty name only resets the skeleton, so no animation starts and no completion handler
        // is attached.
        if(startAnimName != string.Empty)
        {
            ChangeAnim(startAnimName, loopFlag);
        }
        else
        {
            mSkeleton.Reset();
        }

        if (loadEndCallback != null)
        {
            loadEndCallback();
        }
    }

	/// <summary>
	/// スパインの設定を消す
	/// </summary>
	public void ResetSkeletonData()
	{
		if(mSkeleton != null)
		{
			var skeleton = mSkeleton as SkeletonRenderer;
			if(skeleton.skeletonDataAsset != null)
			{
				mSkeleton.Reset();
				skeleton.skeletonDataAsset.Reset();
			}
			mSkeleton.skeletonDataAsset = null;
			skeleton.Reset();
		}

		// The components are fetched again, so later calls still have references after the data is
		// cleared.
		mSkeleton = GetComponent<SkeletonAnimation>();
		mMeshRenderer = GetComponent<MeshRenderer>();
	}
	
	/// <summary>
	/// アニメーションを切り替え
	/// </summary>
	public void ChangeAnim(string animName, bool loopFlag = false, bool flipX = false, System.Action endCallback = null)
	{
		mSkeleton.Reset();
		mSkeleton.loop = loopFlag;
		mSkeleton.AnimationName = animName;
		mSkeleton.skeleton.FlipX = flipX;
		mEndCallback = endCallback;
		
		// Removing the handler before adding it keeps exactly one subscription, so repeated
		// ChangeAnim calls do not fire the end callback more than once per completion.
		mSkeleton.state.Complete -= CompleteDelegate;
		mSkeleton.state.Complete += CompleteDelegate;
	}
	
	/// <summary>
	/// スパインのリセット
	/// </summary>
	public void Reset()
	{
		mSkeleton.Reset();
	}
	
	/// <summary>
	/// 停止
	/// </summary>
	public void Pause()
	{
		// A time scale of 0 freezes playback. Resume sets it back to exactly 1.
		mSkeleton.timeScale = 0.0f;
	}
	
	/// <summary>
	/// 再開
	/// </summary>
	public void Resume()
	{
		mSkeleton.timeScale = 1.0f;
	}
	
	/// <summary>
	/// X軸の反転処理
	/// </summary>
	public void SetFlipX(bool flipX)
	{
		mSkeleton.skeleton.FlipX = flipX;
	}
	
	/// <summary>
	/// 親のUIPanelから表示順を設定
	/// </summary>
	public void SetUIPanelRenderQueue(UIPanel panel)
	{
		mPanel = panel;
		
		// マテリアルのレンダーキューを設定
		if(mMeshRenderer.sharedMaterial == null)
		{
			return;
		}
		
		// 違っていたら設定する
		if(mMeshRenderer.sharedMaterial.renderQueue != mPanel.startingRenderQueue)
		{
			mMeshRenderer.sharedMaterial.renderQueue = mPanel.startingRenderQueue;
		}
	}
	
	/// <summary>
	/// アニメーション終了
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="trackIndex">Track index.</param>
	/// <param name="loopCount">Loop count.</param>
	public void CompleteDelegate(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if(mEndCallback != null) mEndCallback();
	}
}
