using UnityEngine;

public class PlayerSpineControl : MonoBehaviour {
	[SerializeField] private SpineControl spineCtrl;
	private bool isInitEnd = false;
	private SkeletonAnimation skAnim;

	/// <summary>
	/// The main panel.
	/// </summary>
	private UIPanel mainPanel;

    /// <summary>
    /// Sets the panel.
    /// </summary>
    /// <param name="_panel">Panel.</param>
	public void SetPanel(UIPanel _panel)
	{
		mainPanel = _panel;
	}

    /// <summary>
    /// Init the specified _isCollderEnable.
    /// </summary>
    /// <param name="_isCollderEnable">If set to <c>true</c> is collder enable.</param>
	public void Init(bool _isCollderEnable = true)
	{
		Init(_isCollderEnable, "Idle_normal");
	}
	
	/// <summary>
	/// Init the specified _isCollderEnable and _startAnimName.
	/// </summary>
	/// <param name="_isCollderEnable">If set to <c>true</c> is collder enable.</param>
	/// <param name="_startAnimName">Start animalm name.</param>
	public void Init(bool _isCollderEnable, string _startAnimName)
	{
		Init(_isCollderEnable, _startAnimName, 1);
	}
	
	/// <summary>
	/// Init the specified _isCollderEnable, _startAnimName and _id.
	/// </summary>
	/// <param name="_isCollderEnable">If set to <c>true</c> is collder enable.</param>
	/// <param name="_startAnimName">Start animalm name.</param>
	/// <param name="_id">identifier.</param>
	public void Init(bool _isCollderEnable, string _startAnimName, int _id)
	{
		Init(_isCollderEnable, _startAnimName, _id, new Vector3(-157f, -158f), new Vector3(110f, 110f, 1f));
	}
	
	/// <summary>
	/// Init the specified _isCollderEnable, _startAnimName, _id, _pos and _scale.
	/// </summary>
	/// <param name="_isCollderEnable">If set to <c>true</c> is collder enable.</param>
	/// <param name="_startAnimName">Start animalm name.</param>
	/// <param name="_id">identifier.</param>
	/// <param name="_pos">Position.</param>
	/// <param name="_scale">Scale.</param>
	public void Init(bool _isCollderEnable, string _startAnimName, int _id, Vector3 _pos, Vector3 _scale)
	{
		// Placement and the skAnim lookup wait until the skeleton has loaded, which is why they
		// run in this callback.
		var playerCallback = new System.Action(() =>{
			// 移動
			spineCtrl.transform.localPosition = _pos;
			spineCtrl.transform.localScale = _scale;
			
			skAnim = spineCtrl.GetComponent<SkeletonAnimation>();

			// 初期化終了
			isInitEnd = true;
		});
		
		collider2D.enabled = _isCollderEnable;
		
		// プレイヤー取得
		if(!isInitEnd)
		{
			spineCtrl.InitWD(_id, _startAnimName, true, playerCallback);
		}
		else
		{
			playerCallback();
		}
	}
	
	private void Update()
	{
		// Nothing is synced until SetPanel has been called.
		if(mainPanel == null)
		{
			return;
		}
		
		if(isInitEnd)
		{
			// Done every frame so the skeleton keeps the panel's render order and fades with the
			// panel's alpha.
			spineCtrl.SetUIPanelRenderQueue(mainPanel);
			if(skAnim != null)
			{
				skAnim.skeleton.A = mainPanel.finalAlpha;
			}
		}
	}
}
