/*
 * Keeps a list of user card ids that count as new, and saves it to a file in the document folder.
 * AddList fills the list from owned cards or from gacha present results. CheckCardList copies
 * membership into each card's new_flag. DelId removes an id once it has been seen. Save writes the
 * ids as a single comma-separated string, and Load reads that string back into the list. Delete
 * clears both the file and the in-memory list, setting the list to null, so every member guards
 * against null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static FileIO;
using System.Text;

public class UtilNewFlagControl
{
	/// <summary>
	/// Full path of the save file. It is set once in the constructor.
	/// </summary>
	private readonly string SAVE_CARD_ID = string.Empty;
	List<ulong> addCardIdList;
	//コンストラクタ
	public UtilNewFlagControl ()
	{
		SAVE_CARD_ID = Path.Combine ( Util.GetDocumentPath(), "add_card_list_id" );
		addCardIdList = new List<ulong> ();
	}


	/// <summary>
	/// 新カード取得リストに加える
	/// </summary>
	/// <param name="_addCardList">_add card list.</param>
	public void AddList(List<Data_card> _addCardList)
	{
		// Delete leaves the list null, so it is created again here before adding.
		if (addCardIdList == null) {
			addCardIdList = new List<ulong> ();
		}
		
		// The loop stops at the first id already in the list, so cards after that point are not
		// added.
		foreach ( Data_card card in _addCardList ) {
			// 既に同じIDが登録されていないかどうかの判定
			if ( addCardIdList.Contains(card.usr_user_card_id) ) {
				//　同じidが登録されていれば後処理をせずに処理を抜ける
				return;
			} 

			//　新しく発行されたIDであるのでリストに加える
			addCardIdList.Add( card.usr_user_card_id );
		}
	}


	/// <summary>
	/// Dels the identifier.
	/// </summary>
	/// <param name="_usr_user_card_id">usr_user_card_id.</param>
	public void DelId(ulong _usr_user_card_id)
	{

		// An empty or null list cannot contain the id, so nothing is written.
		if ( addCardIdList == null || addCardIdList.Count == 0 ) {
			return;
		}

		if ( addCardIdList.Contains ( _usr_user_card_id ) ) {
			addCardIdList.Remove ( _usr_user_card_id );
			// Save returns early when the list is empty, so the file is removed here instead.
			// Without this, the last saved ids would come back on the next Load.
			if ( addCardIdList.Count == 0 && FileManager.IsFileExists( SAVE_CARD_ID ) ) {
				FileManager.DeleteFile( SAVE_CARD_ID );
			}
			Save ();
		}
	}


	/// <summary>
	/// Gachaの新カードIDリストに加える
	/// </summary>
	/// <param name="_addCardList">_add card list.</param>
	public void AddList(List<Data_gacha_result> _addCardList)
	{
		if (addCardIdList == null) {
			addCardIdList = new List<ulong> ();
		}
		
		// Only entries with present_cd 1 are read. Null entries are skipped before
		// present_card_info is touched.
		foreach ( Data_gacha_result card in _addCardList ) {

			// プレゼントのカードかの判定
			if ( card == null || card.present_cd != 1 ) { continue; }

			// 既に同じIDが登録されていないかどうかの判定
			if ( addCardIdList.Contains(card.present_card_info.usr_user_card_id) ) {
				//　同じidが登録されていれば後処理をせずに処理を抜ける
				return;
			} 

			//　新しく発行されたIDであるのでリストに加える
			addCardIdList.Add( card.present_card_info.usr_user_card_id );
		}
	}
	/// <summary>
	/// リストに入っていたらIdのカード情報にフラグを立てる
	/// </summary>
	/// <param name="_card_list">_card_list.</param>
	public void CheckCardList(List<Data_card> _card_list)
	{
		// カードIDリストの作成
		if ( addCardIdList == null || addCardIdList.Count == 0) { return; }
		
		// パックの中身のカードデータにフラグを立てる
		foreach ( Data_card data in _card_list) {
			// Cards not in the list get new_flag false, so any earlier flag is cleared.
			if ( data == null ) { continue; }
			data.new_flag = addCardIdList.Contains(data.usr_user_card_id);

		}
	}

	/// <summary>
	/// 削除全般
	/// </summary>
	public void Delete()
	{
	 	if( FileManager.IsFileExists( SAVE_CARD_ID ) ) {
			FileManager.DeleteFile( SAVE_CARD_ID ); 
		}
		
		if ( addCardIdList != null ) {
			addCardIdList.Clear ();
			// TrimExcess after Clear frees the backing array before the list is set to null.
			addCardIdList.TrimExcess ();
			addCardIdList = null;
		}
	}


	/// <summary>
	/// 保存
	/// </summary>
	public void Save()
	{
		if ( addCardIdList == null || addCardIdList.Count == 0 ) {
			return;
		}

		StringBuilder strBuilder = new StringBuilder ();
		foreach ( ulong cardId in addCardIdList ) {
			strBuilder.Append ( cardId );
			strBuilder.Append ( "," );
		}
		// Drops the trailing comma, so ids 5, 9 are saved as "5,9". This is safe because the list
		// is known to be non-empty here.
		strBuilder.Remove ( strBuilder.Length - 1, 1 );
		
		FileManager.WriteBinary(
			SAVE_CARD_ID,
			(IFileWriter bw) =>
			{
				// The whole list is written as one string and read back with one ReadString in
				// Load.
				bw.Write ( strBuilder.ToString () );

			},
			(string error) =>
			{
			}
		);
	}

	/// <summary>
	/// ロード
	/// </summary>
	public void Load()
	{
		if ( ! FileManager.IsFileExists( SAVE_CARD_ID ) ) {
			return;
		}

		FileManager.ReadBinary(
			SAVE_CARD_ID,
			(IFileReader br) =>
			{
				string card_id = br.ReadString();
				// Split on commas reverses the format built in Save. ulong.Parse then needs every
				// piece to be a number.
				List<string> card_id_list = new List<string> ( card_id.Split ( ',' ) );

				// Loaded ids replace the in-memory list rather than being merged into it.
				addCardIdList = card_id_list.ConvertAll ( n => ulong.Parse ( n ) );

			},
			(string error) =>
			{
			}
		);
	}
}
