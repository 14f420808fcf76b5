/*
 * Tool for placing a cut-in frame over a card image. On the first Update it sets the card folder
 * under Application.dataPath and loads the current card. The frame y comes from the card's
 * cutin_position, or 0 when that holds 9999. While the left button is held, the frame follows the
 * pointer vertically and its local y is stored as text in wakuY. Each frame the parsed wakuY is
 * written back to the frame.
 */
using UnityEngine;
using System.IO;
using System.Linq;

public class SkillCutinPositionEditor : MonoBehaviour {

	[SerializeField]
	private	GameObject waku = null;
	[SerializeField]
	private	Camera camera = null;
	[SerializeField]
	private UITexture cardTexture = null;

	//	表示されているカードのデータ
	private	mst_card	mst_card_data;
	//	カード専用データ
	private	string		mst_card_id = "0000000";
	private	string		CARD_TEXTURE_PATH = string.Empty;

	//	表示するやつ
	private	string		wakuY = "0";
	private bool		isDown = false;
	private Vector3		screenPoint;
	private Vector3		offset;


	void Update() {
		if( CARD_TEXTURE_PATH == string.Empty ) {
			CARD_TEXTURE_PATH = Application.dataPath + "/download/card/";
			//	最初だけカードを読み込みゾーン
			loadCard();
		}

		//	枠の位置整形処理
		Vector3 mousePos = Input.mousePosition;
		if( waku.activeSelf && Input.GetMouseButton( 0 ) ) {
			if( !isDown ) {
				screenPoint = camera.WorldToScreenPoint( waku.transform.position );
				// The offset keeps the grab point under the pointer, so the frame does not jump
				// when pressed.
				offset = waku.transform.position - camera.ScreenToWorldPoint( new Vector3( mousePos.x, mousePos.y, screenPoint.z) );
				isDown = true;
			}
			Vector3 tmp = new Vector3( mousePos.x, mousePos.y, screenPoint.z );
			Vector3 pos = camera.ScreenToWorldPoint( tmp ) + offset;
			// x and z are pinned to 0, keeping only vertical movement.
			waku.transform.position = new Vector3( 0f, pos.y, 0f );
			
			wakuY = ( ( int ) waku.transform.localPosition.y ).ToString();
		} else {
			isDown = false;
		}

		//	表示されている整形してける場合は整形する
		int y = 0;
		if( int.TryParse( wakuY, out y ) ) {
			Vector3 tmp = waku.transform.localPosition;
			tmp.y = y;
			waku.transform.localPosition = tmp;
		}
	}

	private void nextCard( int indexSub ) {
		DirectoryInfo dirInfo = new DirectoryInfo( CARD_TEXTURE_PATH );
		// Matches seven-character names ending in .png; the index wraps at both ends, so stepping
		// -1 from the first file picks the last.
		FileInfo[] fileInfo = dirInfo.GetFiles( "???????.png" );
		var		index = 0;
		foreach( var file in fileInfo ) {
			if( file.Name == string.Format( "{0:D7}.png", mst_card_id ) ) break;
			index++;
		}

		//	カードのマスターIDを更新
		index += indexSub;
		if( index > fileInfo.Length - 1 ) index = 0;
		if( index < 0 ) index = fileInfo.Length - 1;
		mst_card_id = fileInfo[ index ].Name.Substring( 0, 7 );

		loadCard();
	}
	
	private void loadCard() {
		// ulong.Parse throws on a non-numeric id; an unknown card falls back to dummy data with
		// cutin_position 9999.
		mst_card_data = Global.master< mst_card >().list.FirstOrDefault( n => n.mst_card_id == ulong.Parse( mst_card_id ) );
		//	nullチェック
		if( mst_card_data == null ) mst_card_data = dummyCardData();
		
		//	枠の位置設定
		if( mst_card_data.cutin_position != 9999ul ) {
			wakuY = mst_card_data.cutin_position.ToString();
		} else {
			wakuY = "0";
		}
		//	カード表示
		Texture2D tex = new Texture2D( 0, 0 );
		tex.LoadImage( LoadBin( CARD_TEXTURE_PATH + string.Format( "{0:D7}.png", mst_card_id ) ) );
		cardTexture.mainTexture = tex;
		//	容量削減処理
		Resources.UnloadUnusedAssets();
	}

	private byte[] LoadBin( string path ) {
		//	デバッグ用だからいいよねぇ
		return new byte[ 1 ];
	}

	private mst_card dummyCardData() {
		return new mst_card() {
			card_name = "(名前データなし)",
			cutin_position = 9999ul,
		};
	}
}
