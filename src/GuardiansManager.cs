/*
 * A root singleton that persists across scenes. For the first instance only, it attaches any
 * missing core managers to its own GameObject and caps the frame rate at 60. Each manager is added
 * only when its singleton has no instance yet, so managers already in the scene are not
 * duplicated.
 */
using UnityEngine;

/* ================================================================================*/
/* CLASS         : GuardiansManager                                                */
/* <summary>                                                                       */
/* ガーディアンズマネージャー                                                      */
/* </summary>                                                                      */
/* ================================================================================*/
public class GuardiansManager : SingletonMonoBehaviour<GuardiansManager>
{
	/* ================================================================================*/
	/* PUBLIC   FUNCTION                                                               */
	/* ================================================================================*/

	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : Awakeメソッド                                                    */
	/// <summary>                                                                      */
	/// Awakeメソッド                                                                  */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
	private void Awake()
	{
		// Read before base.Awake; the setup below runs only when this call created the first
		// registered instance, so a later duplicate skips it.
		bool	isAlready = isInstance;
		base.Awake();

		if (isAlready == false && isInstance == true)
		{
			DontDestroyOnLoad(this);
			// AddComponent on an active object runs the new component's Awake at once, so each
			// manager is registered before the next check.
			if (!SingletonMonoBehaviour<InputManager>.isInstance)
			{
				gameObject.AddComponent<InputManager>();
			}
			if (!SingletonMonoBehaviour<ResourcesManager>.isInstance)
			{
				gameObject.AddComponent<ResourcesManager>();
			}
			if (!SingletonMonoBehaviour<AnimationManager>.isInstance)
			{
				gameObject.AddComponent<AnimationManager>();
			}
			if (!SingletonMonoBehaviour<SoundManager>.isInstance)
			{
				gameObject.AddComponent<SoundManager>();
			}
			if (!SingletonMonoBehaviour<NativeAttachManager>.isInstance)
			{
				gameObject.AddComponent<NativeAttachManager>();
			}
			// LocalPushManager's own Awake resets its push flags when it is added here.
			if (!SingletonMonoBehaviour<LocalPushManager>.isInstance)
			{
				gameObject.AddComponent<LocalPushManager>();
			}
			if (!SingletonMonoBehaviour<AtlasManager>.isInstance)
			{
				gameObject.AddComponent<AtlasManager>();
			}

			// iOSにアプリケーションのフレームレートを設定する
			// 60fpsよりも速くはならないが、30fpsよりも速くなることがある
			Application.targetFrameRate = 60;
		}
	}

	/*
	 * Starメソッド
	 */
	void Start()
	{
	}


	/* --------------------------------------------------------------------------------*/
	/* DESCRIPTION  : Updateメソッド                                                   */
	/// <summary>                                                                      */
	/// Updateメソッド                                                                 */
	/// </summary>                                                                     */
	/* --------------------------------------------------------------------------------*/
	private void Update()
	{

	}

}
