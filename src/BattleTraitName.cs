using UnityEngine;

/// <summary>
/// Shows a trait name label that scales in through a tween and hides again when EndTween is called.
/// </summary>
public class BattleTraitName : MonoBehaviour
{
	[SerializeField]
	public GameObject m_TraitNameObj;

	[SerializeField]
	public UILabel m_LblTraitName;

	[SerializeField]
	private TweenScale m_TweenScale;

	private void Awake()
	{
		this.m_LblTraitName.text = string.Empty;
		this.m_TraitNameObj.SetActive(true);
	}

	public void SetTraitName(string name)
	{
		this.m_LblTraitName.gameObject.SetActive(true);
		this.m_TweenScale.enabled = true;
		GuardiansUtil.SetLabelL(this.m_LblTraitName, name);
		// The scale tween restarts only for a non-empty name. An empty name still shows the label
		// and enables the tween.
		if (!string.IsNullOrEmpty(name))
		{
			this.m_TweenScale.ResetToBeginning();
		}
	}

	public void EndTween()
	{
		this.m_LblTraitName.gameObject.SetActive(false);
	}
}
