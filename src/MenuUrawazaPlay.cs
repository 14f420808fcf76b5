/*
 * Shows or plays one downloaded entry, chosen by its download_cd. Movies and sounds get play/pause
 * and stop buttons, images are shown scaled in a texture, and text is read into a label. Start
 * reads the entry passed by the list menu and starts FilePlay. FilePlay fetches each needed file
 * through FileDownload, which reuses a saved copy when one exists, and sets endDL once the content
 * is ready. StartMovie and StartSound wait on endDL, and m_mode and isPlaying decide whether a
 * press starts, pauses or resumes. OnDisable, OnDestroy and Exit release the sound data, movie
 * object and texture this menu holds.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Repository;

using U = UtilMenu;

public class MenuUrawazaPlay : MenuBehaviour
{
	/// <summary>
	/// Drives the button sprites in ButtonSet; OnPlayButton handles Idle and Pause in the same
	/// branch.
	/// </summary>
	enum ePlayMode
	{
		Idle = 0,
		Play,
		Pause,
		Max
	}


	ePlayMode m_mode;

	/// <summary>
	/// FileDownload sets this to the local path of the latest file, and CreateText reads from it.
	/// </summary>
	string m_filePath = string.Empty;
	string m_fileName = string.Empty;

	[SerializeField]
	[Header("---動画用設定")]
	Vector2 m_movieSize;

	[SerializeField]
	Transform m_objPos;

	[SerializeField]
	[Header("---メニューのルート")]
	Transform m_top;

	[SerializeField]
	[Header("---ファイル名とか表示するやつ")]
	MenuUrawazaItem m_item;

    [Header("---再生(一時停止)、停止ボタン")]
	[SerializeField]
	GameObject m_ButtonRoot;

	[SerializeField]
	UISprite m_ButtonStop;

	[SerializeField]
	UISprite m_ButtonStart;

	[SerializeField]
	[Header("---テキスト表示用")]
	GameObject m_textRoot;

	[SerializeField]
	UILabel m_textLabel;

     MovieRotation m_movie;    //動画オブジェクト
	uint m_SEid;

	uint m_type;

	/// <summary>
	/// Set once the content is ready; StartMovie and StartSound poll it every frame before playing.
	/// </summary>
	bool endDL;

	Data_urawaza m_data;

	/// <summary>
	/// True from a fresh start until playback ends or is stopped; a play press while it is set
	/// resumes instead of starting again.
	/// </summary>
	bool isPlaying;
	/// <summary>
	/// Key returned by ResourcesLoad for the loaded image; 0 means there is nothing to unload.
	/// </summary>
	UInt64 texKey = 0;

	void OnDestroy()
	{
		if (texKey != 0)
		{
			ResourcesLoad.Unload(texKey);
			texKey = 0;
		}
	}

	void Awake()
    {
        base.Awake();
    }

	void OnDisable()
	{
		SoundManager.UninstallUrawazaMusic();

		//サウンドストップ
		if (m_movie != null)
			Destroy(m_movie.gameObject);
	}

	void Start()
    {
        base.Start();

        menuRoot.PushMenu(this);

        header = UtilText.GetText("Common_Urawaza");
		menuRoot.global.SetHeader(header);

		// Exit runs when leaving this menu and stops playback before calling the action it is
		// given.
		exitCallback = Exit;

		menuRoot.SetPosY(m_top, menuRoot.global.pointTop1);
		menuRoot.SetPosY(m_item.gameObject.transform, menuRoot.global.pointTop2);

		m_textRoot.SetActive(false);

		object _obj = menuRoot.LastData("urawaza_data");

		Data_urawaza _data = new Data_urawaza();
		if (_obj != null)
		{
			_data = _obj as Data_urawaza;
		}

		m_item.Initialize(_data);
		// m_type holds download_cd and is compared with both Download.DownloadCd and
		// MenuUrawaza.eKind values.
		m_type = _data.download_cd;

		m_mode = ePlayMode.Idle;
		ButtonSet();

		StartCoroutine(FilePlay(_data));
    }

	IEnumerator FilePlay(Data_urawaza _data)
	{
		endDL = false;
		m_data = _data;
		// File name after the last slash; FileDownload and the sound, movie and texture loaders
		// look files up by it.
		m_fileName = _data.download_url.Substring(_data.download_url.LastIndexOf('/') + 1);
		switch ((Download.DownloadCd)m_type)
		{
			case Download.DownloadCd.Movie:
				m_ButtonRoot.SetActive(true);
				yield return StartCoroutine(FileDownload((uint)_data.download_cd, _data.download_url, () => endDL = true));
				break;
			case Download.DownloadCd.CriBin:
				m_ButtonRoot.SetActive(true);

				uint cnt = 0;
				// This kind needs three files; each completed download bumps cnt, and the loop
				// below waits until all three have reported.
				yield return StartCoroutine(FileDownload((uint)_data.download_cd, _data.download_url + ".acb", () => cnt++));
				yield return StartCoroutine(FileDownload((uint)_data.download_cd, _data.download_url + ".awb", () => cnt++));
				yield return StartCoroutine(FileDownload((uint)_data.download_cd, _data.download_url + ".acf", () => cnt++));

				while (true)
				{
					if (cnt >= 3)
						break;

					yield return null;
				}

				// The sound is installed, uninstalled and installed again, and endDL is set only
				// after the second install finishes.
				StartCoroutine(SoundManager.InstallUrawazaMusic(m_fileName, () =>
				{
					SoundManager.UninstallUrawazaMusic();
					StartCoroutine(SoundManager.InstallUrawazaMusic(m_fileName, () =>
					{
						endDL = true;
					}));
				}));
				break;
			case Download.DownloadCd.Png:
				m_ButtonRoot.SetActive(false);
				// Paired with SubCount in the callback, so the loading indicator covers the
				// download.
				Loading.AddCount();
				yield return StartCoroutine(FileDownload((uint)_data.download_cd, _data.download_url, () =>
					{
						Loading.SubCount();
						endDL = true;
						CreateTexture(_data);
					}));
				break;
			case Download.DownloadCd.Text:
				Loading.AddCount();
				m_ButtonRoot.SetActive(false);
				m_textRoot.SetActive(true);
				yield return StartCoroutine(FileDownload((uint)_data.download_cd, _data.download_url, () =>
				{
					Loading.SubCount();
					endDL = true;
					CreateText(_data);
				}));
				break;
			// Other kinds have nothing to fetch, so playback can begin at once.
			default:
				endDL = true;
				break;
		}
	}

	IEnumerator FileDownload(uint _type, string _url, Action _callEnd = null)
	{
		// A saved copy is used when present; otherwise the file is downloaded, and SetData returns
		// its path.
		if (SingletonMonoBehaviour<UrawazaFileManeger>.Instance.IsFileExists(m_data, m_fileName))
		{
			m_filePath = SingletonMonoBehaviour<UrawazaFileManeger>.Instance.FilePath(m_data, m_fileName);
		}
		else
		{
			DownloadData download = new DownloadData();
			m_filePath = download.SetData(_type, _url);

			yield return StartCoroutine(download.DownloadCoroutine(this, (progress) =>
			{
			}));
		}

		// The callback runs before SaveFileAdd, so text and texture loading begin before the path
		// is recorded.
		if (_callEnd != null)
			_callEnd();

		// Runs on both branches, so an already saved copy is recorded again too.
		SingletonMonoBehaviour<UrawazaFileManeger>.Instance.SaveFileAdd(m_data, m_filePath);
	}

	IEnumerator StartMovie()
	{
		// Balanced by SubCount after the wait, so the indicator shows while the download finishes.
		Loading.AddCount();

        // DLが終わってなかったら待つ
		while (endDL == false)
		{
			yield return null;
		}
		Loading.SubCount();

		//サウンドストップ
		SoundManager.StopBGM(false);

        // When a movie already exists, a start press calls its pause method instead of creating a
        // new movie.
        if (isPlaying)
        {
            m_movie.PauseMpvie();
        }
        else
		{
            // The end callback destroys the movie, restarts the menu music and resets the mode,
            // the buttons and isPlaying.
            m_movie = MovieRotation.CreateMovie(m_data.download_url.Substring(m_data.download_url.LastIndexOf('/') + 1), transform.localPosition, m_movieSize, () => {
                if (m_movie != null) Destroy(m_movie.gameObject);

                SoundManager.PlayBGM((uint)Cue.BGM.BGM_001);
                m_mode = ePlayMode.Idle;
                ButtonSet();

				isPlaying = false;
            }, true, false);

			isPlaying = true;
        }
	}

	IEnumerator StartSound()
	{
		Loading.AddCount();

		// DLが終わってなかったら待つ
		while (endDL == false)
		{
			yield return null;
		}
		Loading.SubCount();

		//サウンドストップ
		SoundManager.StopBGM(false);
	
		if(isPlaying)
		{
			// Resumes the sound id kept from PlayUrawaza.
			SoundManager.ResumeUrawaza(m_SEid);
		}
		else
		{
			m_SEid = SoundManager.PlayUrawaza(m_data.sound_name, () =>
			{
				SoundManager.PlayBGM((uint)Cue.BGM.BGM_001);
				m_mode = ePlayMode.Idle;
				ButtonSet();

				isPlaying = false;
			});
		
			isPlaying = true;
		}
	}

    /// <summary>
    /// 画像テクスチャの作成
    /// </summary>
    void CreateTexture(Data_urawaza _data)
    {
        GameObject texObj = new GameObject("DLUrawazaTexture");
        Util.Attach(m_objPos, texObj.transform);
        texObj.layer = gameObject.layer;

        UITexture texture = texObj.AddComponent<UITexture>();
        texture.depth = gameObject.GetComponent<UIPanel>().depth - 10;
        StartCoroutine(ResourcesLoad.LoadUrawazaTexture(m_fileName, (key,tex2d) => {
        
			texKey = key;

			// Images larger than 600 on either side shrink to fit within 600 by 600 and keep their
			// ratio: 1200×800 gives p = min(0.75, 0.5) = 0.5, which makes 600×400.
			Vector2 newSize = new Vector2(tex2d.width, tex2d.height);
			float maxLenge = 600f;

			if (tex2d.height > maxLenge || tex2d.width > maxLenge)
			{
				// 大きさ決定
				float p = Mathf.Min(maxLenge / tex2d.height, maxLenge / tex2d.width);
				newSize = new Vector2(tex2d.width * p, tex2d.height * p);
			}

			texture.mainTexture = tex2d;
			texture.height = (int)newSize.y;
			texture.width  = (int)newSize.x;
		}));
    }

	/// <summary>
	/// テキスト表示
	/// </summary>
	/// <param name="_data"></param>
    void CreateText(Data_urawaza _data)
    {
		// Puts the text's panel 10 above this menu's panel so the text draws over it.
		m_textLabel.parent.gameObject.GetComponent<UIPanel>().depth = this.gameObject.GetComponent<UIPanel>().depth + 10;
		
		Debug.Log(m_filePath);
		// Reads the whole file at m_filePath into the label, so FileDownload must have set the
		// path first.
		FileManager.Read(m_filePath, (br) =>
		{
			m_textLabel.text = br.ReadToEnd();
		});
	}

	void ButtonSet()
	{
		switch (m_mode)
		{
			case ePlayMode.Idle:
				// Idle and Pause show the play art; Play shows the pause art.
				m_ButtonStart.spriteName = "btn_trk_play_03";
				m_ButtonStop.spriteName = "btn_trk_stop_02";
				break;
			case ePlayMode.Play:
				m_ButtonStart.spriteName = "btn_trk_pause_03";
				m_ButtonStop.spriteName = "btn_trk_stop_03";
				break;
			case ePlayMode.Pause:
				m_ButtonStart.spriteName = "btn_trk_play_03";
				m_ButtonStop.spriteName = "btn_trk_stop_03";
				break;
			default:
				break;
		}
	}

	public void OnPlayButton()
	{
        SoundManager.PlaySE((uint)Cue.SE.SE_005);

		switch (m_mode)
		{
			// Idle and Pause both land here; StartMovie and StartSound check isPlaying to choose
			// between a fresh start and a resume.
			default:
				if (m_type == (uint)MenuUrawaza.eKind.Movie)
				{
					// ダウンロードが終わってたら動画開始
					StartCoroutine(StartMovie());
				}
				else if (m_type == (uint)MenuUrawaza.eKind.Sound)
				{
					StartCoroutine(StartSound());
				}

				// The mode turns to Play at once, while the coroutine may still be waiting for the
				// download.
				m_mode = ePlayMode.Play;
				break;
			case ePlayMode.Play:
				if (m_type == (uint)MenuUrawaza.eKind.Movie)
				{
					// If the movie has not been created yet, the press is ignored and the mode
					// stays Play.
					if (m_movie == null)
						break;

                    m_movie.PauseMpvie();
				}
				else if (m_type == (uint)MenuUrawaza.eKind.Sound)
				{
					SoundManager.PauseUrawaza(m_SEid);
				}

				m_mode = ePlayMode.Pause;
				break;
		}
		ButtonSet();
	}

	public void OnStopButton()
	{
		if (m_type == (uint)MenuUrawaza.eKind.Movie)
		{
            // Without a movie object the stop press does nothing, not even the sound effect.
            if(m_movie == null)
            {
                return;
            }

            m_movie.StopMovie();
		}
		else if (m_type == (uint)MenuUrawaza.eKind.Sound)
		{
			SoundManager.StopUrawaza(m_SEid);
		}

		SoundManager.PlaySE((uint)Cue.SE.SE_007);

		m_mode = ePlayMode.Idle;
		// Clearing isPlaying makes the next play press start from the beginning.
		isPlaying = false;
		SoundManager.PlayBGM((uint)Cue.BGM.BGM_001);
		ButtonSet();
	}

	public void Exit(Action act)
	{
		SoundManager.UninstallUrawazaMusic();

		if(m_movie != null)
		{
			m_movie.StopMovie();
		}

		// Menu music was stopped when playback began, so it is restarted only if something was
		// playing.
		if(isPlaying)
		{
			SoundManager.PlayBGM((uint)Cue.BGM.BGM_001);
		}

		act();
	}
}
