/*
 * Builds the top menu that sorts downloadable entries by kind and opens a list for the chosen
 * kind. Start registers the menu and styles the labels. It then asks the server for the user's
 * entries, splits the reply into one list per kind, creates the file manager and has it check
 * deletions against the full list, and calls SetButton to enable buttons and set badges. OnEnable
 * reruns SetButton, but that does nothing until the reply has filled the lists. OnClickButton
 * reads the kind from the pressed button's name and passes that kind's list to the next menu.
 */
using System.Linq;
using Repository;
using U = UtilMenu;

public class MenuUrawaza : MenuBehaviour
{
    #region parameter

    [UnityEngine.Header("画面のトップ")]
    [UnityEngine.SerializeField]
    UnityEngine.Transform Top;

    [UnityEngine.Header("---ボタンのラベル設定用")]
    [UnityEngine.SerializeField]
    UILabel[] labels;

    [UnityEngine.SerializeField]
    [UnityEngine.Header("---ボタンのバッチ設定用")]
    BadgesController[] badges;

    [UnityEngine.SerializeField]
    [UnityEngine.Header("---ボタン設定用")]
    UIButton[] buttonList;

    /// <summary>
    /// Values serve as indexes into labels, badges, buttonList and urawazaList, and are compared
    /// with download_cd; Mst starts at 1, and Max sizes the list array.
    /// </summary>
    public enum eKind
    {
        Mst = 1,
        Unity3D,
        Image,
        Text,
        Sound,
        Movie,
        Max
    }

	/// <summary>
	/// One list per kind, indexed by eKind. It stays null until the server reply arrives, and only
	/// the Image, Text, Movie and Sound slots are filled.
	/// </summary>
	private System.Collections.Generic.List<Data_urawaza>[] urawazaList;

    bool firstFlag;
    #endregion

    #region unity command

    void OnEnable()
	{
		if (firstFlag == false)
		{
			firstFlag = true;
		}

		SetButton();
    }

	void Awake()
    {
        base.Awake();
    }
	
    // Use this for initialization
    new void Start()
    {
		base.Start();

		// Paired with SubCount in the reply callback, so the loading indicator stays up until the
		// list arrives.
		Loading.AddCount();

        header = UtilText.GetText("Common_Urawaza");
		menuRoot.global.SetHeader(header);
        menuRoot.PushMenu(this);

        menuRoot.SetPosY(Top, menuRoot.global.pointTop1);

        GuardiansUtil.SetLabelM(labels[(int)eKind.Sound], "sound", UtilColor.Black);
        GuardiansUtil.SetLabelM(labels[(int)eKind.Movie], "movie", UtilColor.Black);
        GuardiansUtil.SetLabelM(labels[(int)eKind.Image], "image", UtilColor.Black);
        GuardiansUtil.SetLabelM(labels[(int)eKind.Text], "text", UtilColor.Black);

        GuardiansUtil.SetLabelEffect(labels[(int)eKind.Sound], UILabel.Effect.Outline, UtilColor.White);
        GuardiansUtil.SetLabelEffect(labels[(int)eKind.Movie], UILabel.Effect.Outline, UtilColor.White);

		foreach (var badge in badges)
		{
			if (badge == null)
				continue;

			// Badges start at 0 with a cap of 99; SetButton sets the real counts once data
			// arrives.
			badge.Initialize(0, 99);
		}

		// リストデータ作成
		urawazaList = new System.Collections.Generic.List<Data_urawaza>[(int)eKind.Max];

		System.Collections.Hashtable playerDataHash	= new System.Collections.Hashtable();
		playerDataHash["usr_user_id"] = Global.user.id;

		Api.Request("urawaza/urawazaList", playerDataHash, (result) => {
            var db = new DataBase(result);
            var list = db.CreateList<Data_urawaza>("urawaza_list");

            // download_cd is matched against the eKind number, so an entry with download_cd 3
            // lands in the Image list.
            urawazaList[(int)eKind.Image] = list.Where(u => u.download_cd == (uint)eKind.Image).ToList();
            urawazaList[(int)eKind.Text] = list.Where(u => u.download_cd == (uint)eKind.Text).ToList();
            urawazaList[(int)eKind.Movie] = list.Where(u => u.download_cd == (uint)eKind.Movie).ToList();
            urawazaList[(int)eKind.Sound] = list.Where(u => u.download_cd == (uint)eKind.Sound).ToList();

            // The file manager must exist before CheckFileDelete here and before SaveFileCount is
            // called in SetButton.
            UrawazaFileManeger.CreateFileManeger();
            SingletonMonoBehaviour<UrawazaFileManeger>.Instance.CheckFileDelete(list);

            // セーブデータを見てボタンの表示を整える
            SetButton();

            Loading.SubCount();
		}, null);
    }
	
	// Update is called once per frame
	void Update()
    {
    }

	void SetButton()
	{
		// Returns before the server reply, so an OnEnable that fires earlier changes nothing.
		if (urawazaList == null)
			return;

		var SetData = new System.Action<int>(num =>
		{
			if (urawazaList[num].Count <= 0)
			{
				buttonList[num].isEnabled = false;
			}
			else
			{
				buttonList[num].isEnabled = true;
				// The badge shows entries without a saved file: 5 entries with 2 saved gives 5 - 2
				// = 3, capped at 99.
				badges[num].Initialize(urawazaList[num].Count - SingletonMonoBehaviour<UrawazaFileManeger>.Instance.SaveFileCount((uint)num), 99);
			}
		});

		SetData((int)eKind.Image);
		SetData((int)eKind.Text);
		SetData((int)eKind.Movie);
		SetData((int)eKind.Sound);
	}
	#endregion

	#region get menu

	public void OnClickButton()
	{
        SoundManager.PlaySE((uint)Cue.SE.SE_006);

        // The second underscore-separated part of the button name must be the kind number, so
        // Button_4 opens the Text list; a name without an underscore throws here.
        var temp = byte.Parse(UIButton.current.name.Split('_')[1]);

		System.Collections.Hashtable _hash = new System.Collections.Hashtable();
		_hash["urawaza_data"] = urawazaList[(int)temp];

		menuRoot.LoadMenu("MenuUrawazaList", _hash);
    }

    #endregion

}
