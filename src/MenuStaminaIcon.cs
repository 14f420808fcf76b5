/*
 * Keeps a particle effect drawn in step with an NGUI texture by copying the texture's draw-call
 * render queue to the particle material each LateUpdate while shown. SetDisplay toggles emission
 * and the texture together.
 */
using UnityEngine;

public class MenuStaminaIcon : MonoBehaviour
{
	[SerializeField]
	[Header("---エフェクトパーティクル")]
	private ParticleSystem particle = null;

	[SerializeField]
	[Header("---アイコンTexture")]
	private UITexture texture = null;

	private bool isDisp = true;

	void LateUpdate()
	{
		if (isDisp) {
			particle.renderer.material.renderQueue = this.texture.drawCall.renderQueue;
		}
	}

	public void SetDisplay(bool isDisp)
	{
		if (this.isDisp != isDisp) {
			this.isDisp = isDisp;
			particle.enableEmission = isDisp;
			texture.gameObject.SetActive(isDisp);
		}

	}
}
