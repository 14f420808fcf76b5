/*
 * Shows one downloadable entry in a list row: its file or sound name, a date range, a kind icon
 * and a marker for entries not yet saved locally. Clicking hands the entry to the callback given
 * in Initialize.
 */
using System;
using U = UtilMenu;

public class MenuUrawazaItem : MenuListItem
{
	[UnityEngine.SerializeField]
	UILabel m_fileName;

    [UnityEngine.SerializeField]
	UILabel m_dateLabel;

	[UnityEngine.SerializeField]
	UnityEngine.GameObject m_newObj;

	[UnityEngine.SerializeField]
	UISprite m_icon;

    Data_urawaza m_data;

	Action<Data_urawaza> m_callback;

    bool m_isFirst;

    /// <summary>
    /// The first enable only sets the flag, because Initialize sets the marker itself; later
    /// re-enables refresh it so files saved in the meantime hide the marker.
    /// </summary>
    void OnEnable()
    {
		if (m_isFirst == false)
		{
            m_isFirst = true;
            return;
		}

        SetNewObj();
    }

	public void Initialize(Data_urawaza _data, Action<Data_urawaza> _call = null)
	{
		m_callback = _call;
		
		m_data = _data;

		if (_data.download_cd != (uint)MenuUrawaza.eKind.Sound)
		{
            //ダウンロードURLのファイル名取り出し用
			var slashIndex = _data.download_url.LastIndexOf('/') + 1;
			// A URL ending in /files/a.png shows a.png; a URL without a slash gives index 0 and
			// shows the whole string.
			var fileName = _data.download_url.Substring(slashIndex);

			m_fileName.text = fileName;
		}
		else
		{
			m_fileName.text = _data.sound_name;
		}

        // Dates equal to this value count as unset and are left out of the label.
        var defaultDate = DateTime.Parse("01/01/0001 00:00:00");
		
        string format = string.Empty;

		if (_data.start_date != defaultDate)
			format += _data.start_date.ToString(Global.GetText("Common_DateTime_Ymd"));

		// The separator appears if either end is set, so a range with only an end date reads as
		// the separator followed by that date.
		if (_data.start_date != defaultDate || _data.end_date != defaultDate)
			format += "　〜　";

        if (_data.end_date != defaultDate)
            format += _data.end_date.ToString(Global.GetText("Common_DateTime_Ymd"));

		m_dateLabel.text = format;

        SetNewObj();

		// download_cd is read here as a Download.DownloadCd; kinds with no case keep the prefab's
		// sprite.
		switch ((Download.DownloadCd)_data.download_cd)
		{
            case Download.DownloadCd.Movie:
                m_icon.spriteName = "icon_trk_sund";
    			break;
			case Download.DownloadCd.CriBin:
				m_icon.spriteName = "icon_trk_sund";
				break;
			case Download.DownloadCd.Png:
                m_icon.spriteName = "icon_trk_imge";
				break;
			case Download.DownloadCd.Text:
                m_icon.spriteName = "icon_trk_text";
				break;
		}
	}

    void SetNewObj()
    {
        // The marker shows while the file manager has no saved copy of this entry.
        bool isNew = !SingletonMonoBehaviour<UrawazaFileManeger>.Instance.IsSaveExists(m_data);
        m_newObj.SetActive(isNew);
    }

	public void OnClickButton()
	{
        SoundManager.PlaySE((uint)Cue.SE.SE_006);

        if (m_callback != null)
        {
            m_callback(m_data);
        }
	}

}
