/*
 * Two-step popup for new players. Open stores three callbacks and shows the consent panel; OK
 * swaps it for the name input panel. Every button is ignored until openEnd sets openEndflag, so
 * taps during the opening do nothing. The callbacks passed to Open do the actual work.
 */
using UnityEngine;

public class TitleTutorialPop : Popup
{
	[SerializeField]
	private GameObject Consent;
	[SerializeField]
	private GameObject NameInput;
	[SerializeField]
	private UIInput userName;

	private System.Action consentCallback;
	private System.Action takeOverCallback;
	private System.Action<string> registerCallback;

	/// <summary>
	/// Set once the opening finishes and never cleared in this class.
	/// </summary>
	private bool openEndflag = false;

	public void Open(System.Action _consent, System.Action _takeOver, System.Action<string> _register)
	{
		consentCallback = _consent;
		takeOverCallback = _takeOver;
		registerCallback = _register;

		Consent.SetActive(true);
		NameInput.SetActive(false);

		OnOpen();
		return;
	}

	protected override void openEnd()
	{
		openEndflag = true;
	}

	protected override void closeEnd()
	{
		base.closeEnd();
	}

	public void OnClickedOK()
	{
		// Same guard as the other buttons: nothing happens before the opening ends.
		if ( openEndflag == false ){ return; }

		SoundManager.PlaySE(6);

		Consent.SetActive(false);
		NameInput.SetActive(true);
	}

	public void OnClickedConsent()
	{
		if ( openEndflag == false ){ return; }

		if ( consentCallback != null )
		{
			SoundManager.PlaySE(5);
			consentCallback();
        }
	}

	public void OnClickedTakeOver()
	{
		if ( openEndflag == false ){ return; }

		if ( takeOverCallback != null )
		{
			SoundManager.PlaySE(5);
			takeOverCallback();
		}
	}

	public void OnClickedRegister()
	{
		if ( openEndflag == false ){ return; }

		// An empty name is ignored silently, with no sound and no callback.
		if (string.IsNullOrEmpty(userName.value))
			return;

		if (registerCallback != null)
		{
			SoundManager.PlaySE(6);
			registerCallback(userName.value);
		}
	}
}
