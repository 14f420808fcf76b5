/*
 * Keeps the singleton UI object across scene loads and exposes its UICamera as uiCamera; only the
 * registered Instance does this.
 */
using UnityEngine;

[RequireComponent(typeof(UtilCamera))]
[RequireComponent(typeof(UICamera))]
public class UI : SingletonMonoBehaviour<UI> {

	public static UICamera uiCamera{ get; private set; }


    private void Awake()
    {
        base.Awake ();

        if (this == UI.Instance)
        {
            DontDestroyOnLoad(this.gameObject);

			uiCamera = GetComponent<UICamera>();
        }
    }
}
