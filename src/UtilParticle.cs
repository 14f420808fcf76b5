using System.Collections;
using UnityEngine;


/// <summary>
/// Start also runs in the editor, where the queue goes to sharedMaterial.
/// </summary>
[ExecuteInEditMode]
public class UtilParticle : MonoBehaviour {

	/// <summary>
	/// The panel.
	/// </summary>
	[SerializeField]
	UIPanel panel;

	[SerializeField]
	bool _isUseRenderQueue = false;

	[SerializeField]
	int renderQueue;

	[SerializeField]
	bool _isChildren = false;

	/// <summary>
	/// Gets or sets the panel.
	/// </summary>
	/// <value>The panel.</value>
	public UIPanel Panel { get { return this.panel; } set { this.panel = value; } }

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="UtilParticle"/> use render queue.
	/// </summary>
	/// <value><c>true</c> if use render queue; otherwise, <c>false</c>.</value>
	public bool UseRenderQueue { get { return this._isUseRenderQueue; } set { this._isUseRenderQueue = value; } }

	/// <summary>
	/// Gets or sets the render queue.
	/// </summary>
	/// <value>The render queue.</value>
	public int RenderQueue { get { return this.renderQueue; } set { this.renderQueue = value; } }


	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="UtilParticle"/> is children.
	/// </summary>
	/// <value><c>true</c> if this instance is children; otherwise, <c>false</c>.</value>
	public bool IsChildren { get { return this._isChildren; } set { this._isChildren = value; } }

	/// <summary>
	/// The check render queue.
	/// </summary>
	int _checkRenderQueue = 0;

	Transform ts;

	private int checkRenderQueue { get { return this._checkRenderQueue; } set { this._checkRenderQueue = value; } }

	void Start()
	{
		if(this.panel == null) {
			// Falls back to the nearest UIPanel among the parents.
			this.panel = this.GetComponentInParent<UIPanel>();
		}

		if(this.panel == null) {
			Debug.LogWarning("Nothing parent Component -> UIPanel");
		}

		this.ts = this.transform;
		StartCoroutine(this.WaitTime());
	}
		
	/// <summary>
	/// Waits the time.
	/// </summary>
	IEnumerator WaitTime()
	{
		// The queue is first applied two frames after Start, so it reads the panel's
		// startingRenderQueue as it stands then.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		this.SetRenderQueue();
	}

	/// <summary>
	/// Sets the render queue.
	/// </summary>
	public void SetRenderQueue()
	{
		if(this.panel == null || this.ts == null) {	return; }
		// Follows the panel's starting queue unless a fixed RenderQueue is chosen.
		int queue = (( this.UseRenderQueue == false ) ? this.panel.startingRenderQueue : this.RenderQueue);
		// In edit mode sharedMaterial changes the asset for every user. In play mode .material
		// changes a per-renderer instance. This object must have a Renderer.
		if ( ! App.isPlaying ) {
			if(this.ts.renderer.sharedMaterial != null) {
				this.ts.renderer.sharedMaterial.renderQueue = queue;
			}
		} else {
			if(this.ts.renderer.material != null) {
				this.ts.renderer.material.renderQueue = queue;
			}
		}

		SetRenderQueueInChildren(queue);
		// Stored so Update can detect when the panel's queue changes.
		this.checkRenderQueue = queue;
	}


	/// <summary>
	/// Sets the render queue in children ( effect )
	/// </summary>
	/// <param name="_renderQueue">_render queue.</param>
	void SetRenderQueueInChildren(int _renderQueue)
	{
		if(!this._isChildren) { return; }
		if(this.ts.childCount == 0) { return; }

		// Only direct children are changed, and each must have a Renderer.
		foreach(Transform child in this.ts) {
			if(!App.isPlaying) {
				if(child.renderer.sharedMaterial != null) {
					child.renderer.sharedMaterial.renderQueue = _renderQueue;
				}
			} else {
				if(child.renderer.material != null) {
					child.renderer.material.renderQueue = _renderQueue;
				}
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		if(! App.isPlaying) {
			return;
		}

		// Reapplies only while following the panel. A fixed queue is not reapplied here.
		if (!this.UseRenderQueue && this.panel != null && this.checkRenderQueue != this.panel.startingRenderQueue) {
			this.SetRenderQueue();
		}
	}
}
