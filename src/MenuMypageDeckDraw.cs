/*
 * Shows the selected deck as a looping horizontal carousel of card textures with frame overlays:
 * the player swipes it left or right, and a tap opens the front card's detail menu. Init creates
 * one frame per slot and then runs CreateCardAtlas, which gives slot i the texture of card i %
 * Data_deck.CARD_NUM. OnDrag moves every slot and calls PositionChange, which fades the front card
 * and its neighbours by distance. Once a threshold is crossed, PositionUpdate rotates the rest
 * positions and depths by one slot, and a recycled slot takes the texture and frame of the card
 * coming into view. All of these steps share the slot indices nowTopIndex and prevTopIndex and the
 * card index nowTopDataIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Slots are the entries of deckTeamArray, and every loop runs over its length. deckTeamFrameArray
/// is created with six entries, so the carousel can hold at most six slots.
/// </summary>
public class MenuMypageDeckDraw : MonoBehaviour
{
	//=================================================================
	// インスペクタ設定項目
	//=================================================================
	[SerializeField]
	[Header("---選択中のデッキ用リスト")]
	private UITexture[] deckTeamArray;

	/// <summary>
	/// Rest position for each slot, using the same index as deckTeamArray. PositionUpdate rotates
	/// these entries in place, so entry i is always where slot i should come to rest.
	/// </summary>
	[SerializeField]
	[Header("---カードの座標")]
	private Vector3[] deckPosArray;

	[SerializeField]
	[Header("---ドラッグ用イベントリスナー")]
	private UIEventListener listener;

	/// <summary>
	/// Half of this width is added to a rest x to give the crossing threshold cmpX in
	/// PositionChange.
	/// </summary>
	[SerializeField]
	[Header("---デッキアイテムの幅")]
	private float baseWidth;

	/// <summary>
	/// Init instantiates this prefab once per slot and attaches the copy under that slot's texture.
	/// </summary>
	[SerializeField]
	[Header("---フレーム用プレハブ")]
	private GuardianDetailCardFrame cardFramePrefab;

	/// <summary>
	/// Upper bound on how far the slots move for a single drag event.
	/// </summary>
	[SerializeField]
	[Header("---デッキスクロールの最大速度")]
	private float maxSpeedX = 10f;

	//=================================================================


	//=================================================================
	// メンバ変数

	//=================================================================

	//=================================================================
	// フレーム処理用
	private GuardianDetailCardFrame[] deckTeamFrameArray = new GuardianDetailCardFrame[6];

	//カードデータ用
	Data_card[] deckCardDataArray = null;

	/// <summary>
	/// Lets a CreateCardAtlas that is still waiting for activation stop once the object is
	/// destroyed.
	/// </summary>
	private bool isDestroy = false;

	//ブランクテクスチャ破棄用
	private Texture2D blankTex = null;
	/// <summary>
	/// The blank texture is loaded only while this is 0, so it is loaded once and kept until
	/// OnDestroy.
	/// </summary>
	private UInt64 blankKey = 0;

	//テクスチャ破棄用
	private UInt64[] texKeys = null;

	/// <summary>
	/// Set by any OnDrag call. It tells the release handler to snap the slots back instead of
	/// opening the card detail.
	/// </summary>
	private bool isDrag = false;

	//=================================================================

	private int nowTopIndex { get; set; }
	/// <summary>
	/// The slot just left of the front card, which is kept invisible at rest.
	/// </summary>
	private int prevTopIndex { get; set; }
	/// <summary>
	/// Index into deckCardDataArray of the card in front. A right scroll lowers it and a left
	/// scroll raises it, both modulo Data_deck.CARD_NUM.
	/// </summary>
	private int nowTopDataIndex { get; set; }
	//=================================================================

	// Use this for initialization
	void Awake() 
	{
		//画像キー格納配列初期化
		texKeys = new UInt64[ deckTeamArray.Length ];
		//全て有効でない値に
		for( int i = 0; i < texKeys.Length; ++i)
			texKeys[i] = 0;
	}

	//=================================================================
	// 初期化関数
	void Start()
	{
		// Each drag delta moves the carousel through OnDrag.
		listener.onDrag = this.OnDrag;
		// Runs only on release. After a drag it snaps the slots to their rest positions. Without a
		// drag it opens the detail of the front card, which needs Init to have already set
		// deckCardDataArray.
		listener.onPress = (GameObject obj, bool isPress) =>
		{
			//離したか？
			if( isPress == false )
			{
				//ドラッグされているか？
				if( isDrag == true )
				{
					//ドラッグされていたら中央にあるカードの位置に戻す
					for( int i = 0; i < deckTeamArray.Length; ++i)
					{
						// deckPosArray may have been rotated during the drag, so the slots land on
						// the rotated positions and any leftover drag offset is dropped.
						deckTeamArray[i].transform.localPosition = deckPosArray[i];
						if( i == prevTopIndex )
						{
							// The slot at prevTopIndex is hidden, along with its frame; every
							// other slot is returned to full white.
							deckTeamArray[i].alpha = 0f;
							if( deckTeamFrameArray[i] != null )
							{
								deckTeamFrameArray[i].SetAlpha(0f);
							}
							deckTeamArray[i].enabled = false;
						}
						else
						{
							deckTeamArray[i].color = Color.white;
							deckTeamArray[i].enabled = true;
							if( deckTeamFrameArray[i] != null )
							{
								deckTeamFrameArray[i].SetColor(Color.white);
							}
						}
					}
				
					//ドラッグ状態終了
					isDrag = false;
				}
				else
				{
					//カード情報がある場合
					if( deckCardDataArray[nowTopDataIndex] != null )
					{
						//ドラッグされていなかったらカード情報画面へ遷移
						SoundManager.PlaySE(SoundDataName.SE.SE_038);

						// The card and the Now pattern are passed to MenuGuardianDetail in this
						// table. The back button is then disabled. A null card at the front
						// position does nothing on tap.
						Hashtable data = new Hashtable();

						//カードデータ設定
						data["Data_card"] = deckCardDataArray[nowTopDataIndex];
						//カード詳細表示用のパターン設定
						data["eGuardianDetailPattern"] = eGuardianDetailPattern.Now;

						//ガーディアン詳細表示
						SingletonMonoBehaviour<MenuUIRoot>.Instance.LoadMenu("MenuGuardianDetail",data);
						
						//戻るボタンを無効化
						SingletonMonoBehaviour<MenuUIRoot>.Instance.global.changeBackObj(false);
					}
				}
			}
		};
		// Starts on the last slot, which CreateCardAtlas fills with card CARD_NUM-1, the card that
		// comes before card 0 in the loop.
		prevTopIndex = deckTeamArray.Length-1;
	}

	private void Kill()
	{
	}

	public void Enable( Data_card[] _selectCardArray )
	{
	}

	void OnDisable()
	{
		Kill();
	}

	/// <summary>
	/// Releases the blank texture and every card texture key that is not 0. Setting isDestroy ends
	/// the activation wait in CreateCardAtlas.
	/// </summary>
	void OnDestroy()
	{
		Kill();

		isDestroy = true;

		if( blankKey != 0 )
		{
			ResourcesLoad.Unload( blankKey );
			blankKey = 0;
		}

		for( int i = 0; i < texKeys.Length; ++i)
		{
			if( texKeys[i] == 0 )
				continue;

			ResourcesLoad.Unload( texKeys[i] );
			texKeys[i] = 0;
		}
	}
	//=================================================================
	
	//=================================================================
	// テクスチャアトラス生成待機処理
	IEnumerator CreateCardAtlas( Data_card[] _selectDataCardArray )
	{	
		// Waits each frame until the object is active, and gives up if it is destroyed first.
		while( isDestroy == false && this.gameObject.activeSelf == false ){	yield return null;	}
		if( isDestroy )
			yield break;

	//=================================================================
		//空白テクスチャの読み込み
		if( blankKey == 0 )
		{
			// Every slot shows this blank texture until its own card texture arrives; positions
			// with a null card keep it.
			yield return StartCoroutine(ResourcesLoad.LoadCardTexture("blank_card", delegate(UInt64 key , Texture2D tex){
				blankKey = key;
				blankTex = tex;
			}));	
		}
	//=================================================================
		//keyの取得用一時変数
		UInt64[] tempKeys = new UInt64[ deckTeamArray.Length ];

		
		for( int i = 0; i < deckTeamArray.Length; ++i)
		{
			// Frames exist only after Init. A slot whose card is null has its frame hidden;
			// otherwise the frame is initialised from mst and limit_break_count.
			if( deckTeamFrameArray[i] != null )
			{
				//フレームを有効に
				bool isUseData = _selectDataCardArray[i % Data_deck.CARD_NUM ] == null ? false : true;
				deckTeamFrameArray[i].gameObject.SetActive(isUseData);
				if( isUseData )
				{
					deckTeamFrameArray[i].Init(_selectDataCardArray[i % Data_deck.CARD_NUM].mst, _selectDataCardArray[i % Data_deck.CARD_NUM].limit_break_count);
					deckTeamFrameArray[i].SetScale(0.29f,0.37f);
				}
			}

			//ブランクを入れる
			deckTeamArray[i].mainTexture = blankTex;

			// A null card leaves the blank texture in place and records key 0, so no texture is
			// released for that slot later.
			if( _selectDataCardArray[ i % Data_deck.CARD_NUM ] != null )
			{
				string  cardName = GuardiansUtil.GetTexCardName(_selectDataCardArray[ i % Data_deck.CARD_NUM ]);
	
				// Each load finishes before the next slot starts, and the returned key is stored
				// under that slot's index.
				yield return StartCoroutine(ResourcesLoad.LoadCardTexture(cardName, delegate(UInt64 key , Texture2D tex){
					tempKeys[i] = key;
					deckTeamArray[i].mainTexture = tex;

				}));
			}
			else
			{
				tempKeys[i] = 0;
			}
		}

		//最初の最後は重複させる
		
		int prevIdx = deckTeamArray.Length-1;
		// The last slot is overwritten with card CARD_NUM-1 because prevTopIndex starts on it. The
		// key loaded earlier for that slot's own card stays in tempKeys and is still released
		// later.
		int copyIdx = (Data_deck.CARD_NUM-1); 

		deckTeamArray[prevIdx].mainTexture = deckTeamArray[copyIdx].mainTexture;

		// Reads the field that Init set just before starting this coroutine, so it is the same
		// array as the argument.
		if( deckCardDataArray[copyIdx] != null )
		{
			deckTeamFrameArray[prevIdx].gameObject.SetActive(true);
			deckTeamFrameArray[prevIdx].Init(deckCardDataArray[copyIdx].mst, deckCardDataArray[copyIdx].limit_break_count);
			deckTeamFrameArray[prevIdx].SetScale(0.29f,0.37f);
		}
		else
		{
			// An empty position still gets its frame reset and scaled before being hidden, so a
			// later reuse starts clean.
			deckTeamFrameArray[prevIdx].Init(null);
			deckTeamFrameArray[prevIdx].SetScale(0.29f,0.37f);

			deckTeamFrameArray[prevIdx].gameObject.SetActive(false);
		}

		//テクスチャの初期化
		for( int i = 0; i < texKeys.Length; ++i)
		{
			if( texKeys[i] == 0 )
				continue;

			ResourcesLoad.Unload( texKeys[i] );
		}

		texKeys = tempKeys;
	}
	//=================================================================

	//=================================================================
	// 初期化待機処理
	public IEnumerator Init(Data_card[] _selectDataCardArray)
	{	
		//データ更新
		deckCardDataArray = _selectDataCardArray;

		// フレーム生成
		GameObject go = null;
		GuardianDetailCardFrame frame = null;
		// Each call makes a fresh frame per slot. The frame depth copies the slot's depth so the
		// overlay sorts together with its card.
		for( int i = 0; i < deckTeamArray.Length; ++i)
		{
			go	= Instantiate( cardFramePrefab.gameObject) as GameObject;
			Util.SetLayer(go, this.gameObject.layer );
			Util.Attach( deckTeamArray[i].transform, go.transform );
			frame = go.GetComponent< GuardianDetailCardFrame >();
			frame.depth = deckTeamArray[i].depth;
			//nullだったら空の枠
			if( _selectDataCardArray[ i % Data_deck.CARD_NUM ] != null )
			{
				// A null card leaves the frame uninitialised, which shows an empty frame until
				// CreateCardAtlas hides it.
				frame.Init(_selectDataCardArray[ i % Data_deck.CARD_NUM ].mst, _selectDataCardArray[ i % Data_deck.CARD_NUM ].limit_break_count);
			}
			frame.SetScale(0.29f,0.37f);
			deckTeamFrameArray[i] = frame;
		}

		//カードのテクスチャ読み込み
		yield return StartCoroutine(CreateCardAtlas(_selectDataCardArray));

		// The front slot and the front card both become index 0 only after every texture has
		// loaded.
		nowTopIndex = 0;
		nowTopDataIndex = 0;
	}
	//=================================================================





	//=================================================================
	// スワイプ操作関数
	public void OnDrag(GameObject _obj, Vector2 _delta)
	{
		//ドラッグフラグを立てる
		isDrag = true;



		int nextIdx = 0;
		int dir = 0;
		// Dragging right brings in the left neighbour, nowTopIndex-1, which wraps from slot 0 to
		// the last slot. Dragging left brings in nowTopIndex+1, which wraps back to 0.
		if (_delta.x > 0f)
		{
			nextIdx = nowTopIndex-1 <= -1 ? deckTeamArray.Length-1 : nowTopIndex-1;
			dir = 1;
		}
		else if (_delta.x < 0f)
		{
			nextIdx = nowTopIndex+1 >= deckTeamArray.Length ? 0 : nowTopIndex+1;
			dir = -1;
		}

		//指で操作値が手持ちより大きい場合は手持ちにしばっておく
		float moveX = maxSpeedX >= Mathf.Abs(_delta.x) ? _delta.x : maxSpeedX * dir;

		// All slots move by the clamped amount. With maxSpeedX 10, a delta.x of -25 moves them by
		// -10 and a delta.x of -4 moves them by -4. A zero delta leaves dir at 0, so
		// PositionChange does nothing.
		for( int i = 0; i < deckTeamArray.Length; ++i)
		{
			deckTeamArray[i].transform.localPosition += new Vector3(moveX,0f,0f);
		}

		PositionChange(nextIdx,dir);
	}

	/// <summary>
	/// Both distances compare absolute x values, so they measure distance from the centre line
	/// rather than signed offsets.
	/// </summary>
	public struct PositionDistance
	{
		private float m_distance;
		private float m_distanceFix;

		public override string ToString()
		{
			return "dis = " + m_distance + " disFix = " + m_distanceFix;
		}

		public void CalcDistance( float _nextX , float _checkX )
		{
			m_distance = Mathf.Abs(Mathf.Abs(_nextX) - Mathf.Abs(_checkX));	
		}
		public void CalcDistanceFix( float _nextX , float _nowX )
		{
			m_distanceFix = Mathf.Abs(Mathf.Abs(_nextX) - Mathf.Abs(_nowX));
		}
		public bool IsDistanceBig()
		{
			return (m_distance > m_distanceFix);
		}

		/// <summary>
		/// Returns 0 if either distance is 0 or less. Otherwise it returns distance/fix, or
		/// fix/distance when reversed. For example, distance 60 and fix 100 give 0.6, or 1.67 when
		/// reversed.
		/// </summary>
		public float CalcNormalize( bool isReverseCheck )
		{
			if( m_distance <= 0f || m_distanceFix <= 0f )
				return 0f;

			if( isReverseCheck )
				return m_distanceFix/m_distance;

			return m_distance/m_distanceFix;
		}

	}


	float CheckAlpha( float _alpha ){	return CheckAlpha(_alpha,true);	}
	/// <summary>
	/// Clamps the magnitude to the range 0..1, and by default returns 1 minus that. For example,
	/// 0.6 gives 0.4 reversed and 0.6 otherwise, while 1.67 gives 0 reversed and 1 otherwise.
	/// </summary>
	float CheckAlpha( float _alpha,bool _isReverse )
	{
		if( _isReverse )
		{
			return 1 - (Mathf.Abs(_alpha) > 1.0f ? 1.0f : Mathf.Abs(_alpha) < 0f ? 0f : Mathf.Abs(_alpha));
		}
		return  (Mathf.Abs(_alpha) > 1.0f ? 1.0f : Mathf.Abs(_alpha) < 0f ? 0f : Mathf.Abs(_alpha));
	}
							
	/// <summary>
	/// Fades the cards involved according to how far the incoming slot _index has travelled. When
	/// the threshold is crossed, it rotates positions, advances the front indices and refills the
	/// slot that has just been freed.
	/// </summary>
	void PositionChange( int _index , int _dir )
	{
			

		float cmpX = 0;
		float nextX = deckTeamArray[_index].transform.localPosition.x;

		PositionDistance dis;
		dis = new PositionDistance();

		float alpha = 0;

		//右にスクロール
		if( _dir > 0 )
		{
			// Example: with the incoming card resting at x -200, the front card at 0 and baseWidth
			// 200, cmpX is -100 and fix is 100. At x -160 the incoming card has alpha 1-0.6 = 0.4,
			// and at -100 it reaches 1.
			cmpX = deckPosArray[_index].x + (baseWidth*0.5f);

			dis.CalcDistanceFix(cmpX,deckPosArray[nowTopIndex].x);
			dis.CalcDistance(cmpX,nextX);

			alpha = CheckAlpha(dis.CalcNormalize(false));
			deckTeamArray[_index].color = new Color( alpha , alpha, alpha, alpha);
			deckTeamArray[_index].enabled = (alpha <= 0f ? false : true);
			if( deckTeamFrameArray[_index] != null )
			{
				deckTeamFrameArray[_index].SetColor(deckTeamArray[_index].color);
			}

			// Going one slot right of _index, with wraparound, gives the current front slot.
			int nextIdx = _index+1 >= deckTeamArray.Length ? 0 : _index+1;
			//init比が現在の距離比より
			if( dis.IsDistanceBig() )
			{
				// The current front card is dimmed to fix/dis only while the incoming card is
				// farther from cmpX than the full span; otherwise it stays white.
				alpha = dis.CalcNormalize(true);
				alpha = CheckAlpha(alpha, false);
				deckTeamArray[nextIdx].color = new Color( alpha , alpha, alpha, alpha);
				deckTeamArray[nextIdx].enabled = (alpha <= 0f ? false : true);
				if( deckTeamFrameArray[nextIdx] != null )
				{
					deckTeamFrameArray[nextIdx].SetColor(deckTeamArray[nextIdx].color);
				}
			}
			else
			{
				deckTeamArray[nextIdx].color = Color.white;
				deckTeamArray[nextIdx].enabled = (alpha <= 0f ? false : true);
				if( deckTeamFrameArray[nextIdx] != null )
				{
					deckTeamFrameArray[nextIdx].SetColor(deckTeamArray[nextIdx].color);
				}
			}

			//初期位置を過ぎていたら
			if (nextX > cmpX)
			{
				// Once the incoming slot passes cmpX, PositionUpdate runs; it needs the old
				// prevTopIndex, which is why the indices are updated only afterwards.
				PositionUpdate(_dir);
	
				prevTopIndex = _index-1 < 0 ? deckTeamArray.Length-1 : _index-1;
				nowTopIndex = _index;

				//次のカード情報を取得
				int nextDataIdx = (nowTopDataIndex+1) % Data_deck.CARD_NUM; //一枚次に移動
				// The card index steps back by one with wraparound, so 0 becomes CARD_NUM-1.
				nowTopDataIndex = (nowTopDataIndex + Data_deck.CARD_NUM - 1) % Data_deck.CARD_NUM;

				int nextCrdIdx = (nowTopIndex+2) % deckTeamArray.Length ;	//二枚先のテクスチャ

				// The slot now left of the front card is recycled. For example, with six slots and
				// the new front at slot 2, slot 1 takes slot 4's texture and the frame of the card
				// after the old front card.
				deckTeamArray[prevTopIndex].mainTexture = deckTeamArray[nextCrdIdx].mainTexture;

				if( deckCardDataArray[nextDataIdx] != null )
				{
					deckTeamFrameArray[prevTopIndex].gameObject.SetActive(true);
					deckTeamFrameArray[prevTopIndex].Init(deckCardDataArray[nextDataIdx].mst, deckCardDataArray[nextDataIdx].limit_break_count);
					deckTeamFrameArray[prevTopIndex].SetScale(0.29f,0.37f);
				}
				else
				{
					deckTeamFrameArray[prevTopIndex].Init(null);
					deckTeamFrameArray[prevTopIndex].SetScale(0.29f,0.37f);

					deckTeamFrameArray[prevTopIndex].gameObject.SetActive(false);
				}
			}
		}
		//左にスクロール
		else if( _dir < 0 )
		{
			// When scrolling left, the threshold lies right of the current front card, and it is
			// the front card that fades out as the incoming slot approaches.
			cmpX = deckPosArray[nowTopIndex].x + (baseWidth*0.5f);
		
			dis.CalcDistanceFix(cmpX,deckPosArray[_index].x);
			dis.CalcDistance(cmpX,nextX);

			alpha = CheckAlpha(dis.CalcNormalize(false),false);
			deckTeamArray[nowTopIndex].color = new Color( alpha , alpha, alpha, alpha);
			if( deckTeamFrameArray[nowTopIndex] != null )
			{
				deckTeamArray[nowTopIndex].enabled = (alpha <= 0f ? false : true);
				deckTeamFrameArray[nowTopIndex].SetColor(deckTeamArray[nowTopIndex].color);
			}
			
			// The second comparison measures the current front card against prevTopIndex's
			// threshold and uses it to fade the previous slot.
			cmpX = deckPosArray[prevTopIndex].x + (baseWidth*0.5f);
			nextX = deckTeamArray[nowTopIndex].transform.localPosition.x;

			dis.CalcDistance(cmpX,nextX);
			dis.CalcDistanceFix(cmpX,deckPosArray[prevTopIndex].x);
			//init比が現在の距離比より
			if( dis.IsDistanceBig() )
			{
				alpha = dis.CalcNormalize(true);
				alpha = CheckAlpha(alpha);
				deckTeamArray[prevTopIndex].color = new Color( alpha , alpha, alpha, alpha);
				if( deckTeamFrameArray[prevTopIndex] != null )
				{
					deckTeamArray[prevTopIndex].enabled = (alpha <= 0f ? false : true);
					deckTeamFrameArray[prevTopIndex].SetColor(deckTeamArray[prevTopIndex].color);
				}
			}
			else
			{
				// If the front card is not yet far enough away, the previous slot stays fully
				// transparent.
				deckTeamArray[prevTopIndex].alpha = 0f;
				if( deckTeamFrameArray[prevTopIndex] != null )
				{
					deckTeamArray[prevTopIndex].enabled = (alpha <= 0f ? false : true);
					deckTeamFrameArray[prevTopIndex].SetAlpha(0f);
				}

			}

			//初期位置を過ぎていたら
			if (nextX < cmpX)
			{
				// The step happens once the front card passes left of the previous slot's
				// threshold.
				PositionUpdate(_dir);


				prevTopIndex = nowTopIndex; 
				nowTopIndex = _index;

				// The old front card becomes the card whose frame goes onto the recycled slot, and
				// the front card index advances by one with wraparound.
				int nextDataIdx = nowTopDataIndex;
				nowTopDataIndex = (nowTopDataIndex+1) % Data_deck.CARD_NUM; //一枚次に移動

				//移動による次のテクスチャ
				int nextCrdIdx = (prevTopIndex + deckTeamArray.Length - 1) % deckTeamArray.Length;	//二枚先のテクスチャ
				// The slot just before the old front card takes that card's texture. For example,
				// with six slots and the old front at 2, slot 1 copies slot 2.
				int copyCrdIdx = (prevTopIndex);//2->3->4->5->0->1->[2]

				deckTeamArray[nextCrdIdx].mainTexture = deckTeamArray[copyCrdIdx].mainTexture;

				if( deckCardDataArray[nextDataIdx] != null )
				{
					deckTeamFrameArray[nextCrdIdx].gameObject.SetActive(true);
					deckTeamFrameArray[nextCrdIdx].Init(deckCardDataArray[nextDataIdx].mst, deckCardDataArray[nextDataIdx].limit_break_count);
					deckTeamFrameArray[nextCrdIdx].SetScale(0.29f,0.37f);
				}
				else
				{
					deckTeamFrameArray[nextCrdIdx].Init(null);
					deckTeamFrameArray[nextCrdIdx].SetScale(0.29f,0.37f);

					deckTeamFrameArray[nextCrdIdx].gameObject.SetActive(false);
				}
			}

		}


	}
	//=================================================================
	
	//=================================================================
	// 更新関数
	void Update()
	{
	}
	
	/// <summary>
	/// Rotates sorting depths in the same direction as the positions and plays the step sound, once
	/// for each rotation.
	/// </summary>
	private void DepthUpdate( int _dir = -1 )
	{
		SoundManager.PlaySE( SoundDataName.SE.SE_011 );
		
		List<int> depthCopy = new List<int>();
		List<int> frameDepth = new List<int>();

		//1つずらして設定
		for( int i = 0; i < deckTeamArray.Length; ++i )
		{
			// Wraps only by one step, so _dir is expected to be 1 or -1.
			int idx = i+_dir;

			if( idx < 0 )
				idx = deckTeamArray.Length-1;
			else if( idx >= deckTeamArray.Length )
				idx = 0;

			depthCopy.Add( deckTeamArray[idx].depth );
			// Both lists read the slot depth, so each frame ends up sorted at its card's depth.
			frameDepth.Add( deckTeamArray[idx].depth );
		}

		//格納
		for( int i = 0; i < deckTeamArray.Length; ++i )
		{
			deckTeamArray[i].depth =  depthCopy[i];
			if( deckTeamFrameArray[i] != null )
			{
				deckTeamFrameArray[i].depth =  frameDepth[i];
			}
		}
	}

	/// <summary>
	/// Shifts every slot by one rest position. The slot that becomes hidden, left of the front
	/// card, is set transparent and the others become white.
	/// </summary>
	private void PositionUpdate(int _dir)
	{
		
		List<UnityEngine.Vector3> posCopy   = new List<UnityEngine.Vector3>();

		//1つずらして設定
		for( int i = 0; i < deckTeamArray.Length; ++i )
		{
			// With _dir 1, slot i takes slot i+1's rest position and the last slot takes slot 0's.
			// With -1, slot 0 takes the last slot's position.
			int idx = i+_dir;

			if( idx < 0 )
				idx = deckTeamArray.Length-1;
			else if( idx >= deckTeamArray.Length )
				idx = 0;

			posCopy.Add( deckPosArray[idx] );
		}

		// This is the slot left of the old prevTopIndex, which, on a right step, becomes the
		// hidden slot once positions shift.
		int prevIdx = prevTopIndex -1 < 0 ? deckTeamArray.Length-1 : prevTopIndex -1 ;
		
		//格納
		for( int i = 0; i < deckTeamArray.Length; ++i )
		{
			deckTeamArray[i].transform.localPosition =  posCopy[i];
			if( _dir > 0 && i == prevIdx )
			{
				deckTeamArray[i].alpha = 0f;
				if( deckTeamFrameArray[i] != null )
				{
					deckTeamFrameArray[i].SetAlpha(0f);
				}
			}
			else if( _dir < 0 && i == nowTopIndex )
			{
				deckTeamArray[i].alpha = 0f;
				if( deckTeamFrameArray[i] != null )
				{
					deckTeamFrameArray[i].SetAlpha(0f);
				}
			}
			else
			{
				deckTeamArray[i].color = Color.white;
				if( deckTeamFrameArray[i] != null )
				{
					deckTeamFrameArray[i].SetColor(deckTeamArray[i].color);
				}
			}

			// Storing the rotated copy keeps deckPosArray matched to where each slot now rests,
			// which the release snap relies on.
			deckPosArray[i] =  posCopy[i];
		}

		// Depth rotates after position so that the sorting order follows the new layout.
		DepthUpdate(_dir);
	}
	
}
