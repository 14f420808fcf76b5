/*
 * Drives the lower panel of the reinforcement and evolution screens: needed and owned mana, level
 * before and after, gained EXP, skill-up rate, limit-break icons and two buttons. Widgets are
 * built lazily inside property getters on first access, under serialized group transforms, and
 * OnDestroy releases them. Setup stores the draw pattern and menu callback and lays out the panel.
 * The caller then pushes values through SetLevel, SetExp, NecessarySumMana, SetSkillRate and
 * UpdateLimitBreak. Button presses go back to the menu as string commands through
 * menuLoadCallback. Switching between card and item material keeps prevLimitCnt so the card-mode
 * icons can be restored.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using MaterialTest;

/// <summary>
/// 育成系の機能におけるサブパラメータのグループ
/// </summary>
public class SubParamReinforceGroup : MonoBehaviour
{	
	[SerializeField] private UIFont uiFont;
	
	[SerializeField] private UIAtlas uiAtlas;
	
	
	//必要マナのテキストパーツ
	[Header("---必要マナ")]
	[SerializeField] private UILabel necessaryManaLabel;
	
	//所持マナのテキストパーツ
	[Header("---所持マナ")]
	[SerializeField] private UILabel possessionManaLabel;

	//メニューの右下のテキストパーツ
	[SerializeField]
	[Header("---画面右側のボタンの文字")]
	private UILabel rightButtonLabel;

	//メニューの左下のテキストパーツ
	[SerializeField]
	[Header("---画面左側のボタンの文字")]
	private UILabel leftButtonLabel;
	
	//獲得経験値グループ
	[SerializeField]
	[Header("---獲得経験値")]
	private Transform tsGetExp;
	private UILabel _getExpLabel;
	/// <summary>
	/// Created on first read. The right pivot aligns the number's right edge at x = 41.
	/// </summary>
	private UILabel getExpLabel
	{
		get
		{
			if( this._getExpLabel == null ) 
			{
				this._getExpLabel = GuardiansUtil.CreateWidget< UILabel >("EXP", tsGetExp);
				this.labelSetting.SetLabelStatus(UILabelSetting.LabelType.Bold,this._getExpLabel);
				
				GuardiansUtil.SetupLabel( this._getExpLabel, this.uiFont, 18, 10);				
				this._getExpLabel.pivot = UIWidget.Pivot.Right;
				this._getExpLabel.MarkAsChanged();
				this._getExpLabel.transform.localPosition = new Vector3( 41.0f, 105.0f, 0.0f );
			}
			
			return this._getExpLabel;
		}
	}
	
	//限界突破アイコングループ
	[SerializeField]
	[Header("---限界突破アイコン配列")]
	private Transform tsLimitBreak;
	private UISprite[] _limitBreakIconArray;
	private UISprite[] limitBreakIconArray
	{
		get
		{
			if( this._limitBreakIconArray == null )
			{
				// Four icons, each 30 wide, stepping by their own width: x = -147, -117, -87, -57
				// at y = 76, so they sit edge to edge.
				this._limitBreakIconArray = new UISprite[4];
				
				UISprite widget = null;
				
				for(int i = 0; i < 4; ++i )
				{
					widget = GuardiansUtil.CreateWidget< UISprite >("Step_" + i, tsLimitBreak);
					widget.atlas = uiAtlas;
					widget.spriteName = "limit_icon_off";
					widget.depth = 2;
					widget.SetDimensions( 30,30);
					widget.transform.localPosition = new Vector3( -147 + widget.width * i,76);
					
					this._limitBreakIconArray[i] = widget;
					widget = null;
				}
			}
			
			return this._limitBreakIconArray;
		}
	}
	
	//レベルグループ
	[SerializeField]
	[Header("---レベル")]
	private Transform tsLv;
	private UILabel _lvBeforeLabel;
	private UILabel lvBeforeLabel
	{
		get
		{
			if( this._lvBeforeLabel == null ) 
			{
				
				//強化合成前のレベルテキストパーツ
				this._lvBeforeLabel = GuardiansUtil.CreateWidget< UILabel >("LvBefore", tsLv);
				this.labelSetting.SetLabelStatus(UILabelSetting.LabelType.Bold,this._lvBeforeLabel);
				
				GuardiansUtil.SetupLabel( this._lvBeforeLabel, this.uiFont, 24, new Vector2( 65, 24 ), 10  );
				this._lvBeforeLabel.transform.localPosition = new Vector3( 44.0f, 137.0f, 0.0f );
			}
			
			return this._lvBeforeLabel;
		}
	}
	private UILabel _lvAfterLabel;
	private UILabel lvAfterLabel
	{
		get
		{
			if( this._lvAfterLabel == null ) 
			{
				//強化合成後のレベルテキストパーツ
				this._lvAfterLabel = GuardiansUtil.CreateWidget< UILabel >("LvAfter", tsLv);
				this.labelSetting.SetLabelStatus(UILabelSetting.LabelType.Bold,this._lvAfterLabel);
				
				GuardiansUtil.SetupLabel( this._lvAfterLabel, this.uiFont, 28, new Vector2( 65, 28 ), 10  );
				this._lvAfterLabel.transform.localPosition = new Vector3( 209.0f, 137.0f, 0.0f );
			}
			
			return this._lvAfterLabel;
		}
	}
	
	//スキルアップ確率グループ
	[Header("---スキルアップ確率")]
	[SerializeField]
	private Transform tsSkill;
	private UILabel _skillLabel;
	private UILabel skillLabel
	{
		get
		{
			if( this._skillLabel == null ) 
			{
				//「スキルアップ確率」のリテラル
				this._skillLabel = GuardiansUtil.CreateWidget< UILabel >("SkillTitle", tsSkill);
				this.labelSetting.SetLabelStatus(UILabelSetting.LabelType.Attantion,this._skillLabel);
				
				GuardiansUtil.SetupLabel( this._skillLabel, this.uiFont, 18, 10 );				
				this._skillLabel.pivot = UIWidget.Pivot.Left;
				this._skillLabel.MarkAsChanged();
				this._skillLabel.transform.localPosition = new Vector3( 43.0f, 80.0f, 0.0f );
				
				// Reading the property here returns at once, because _skillLabel was already
				// assigned above.
				this.skillLabel.text = UtilText.GetText("Guardian_Reinforcement_Skill_Probability_Title");
			}

			return this._skillLabel;
		}
	}
	private UILabel _skillLabelValue;
	//「スキルアップ確率」の値テキストパーツ
	private UILabel skillLabelValue
	{
		get
		{
			if( this._skillLabelValue == null ) 
			{
				this._skillLabelValue = GuardiansUtil.CreateWidget< UILabel >("SkillLv", tsSkill);
				this.labelSetting.SetLabelStatus(UILabelSetting.LabelType.Bold,this._skillLabelValue);
				
				GuardiansUtil.SetupLabel( this._skillLabelValue, this.uiFont, 18, new Vector2( 170, 20 ), 10 );				
				this._skillLabelValue.pivot = UIWidget.Pivot.Left;
				this._skillLabelValue.MarkAsChanged();
				this._skillLabelValue.transform.localPosition = new Vector3( 143.0f, 80.0f, 0.0f );
			}
			
			return this._skillLabelValue;
		}
	}
	
	//画面右側のボタン
	[Header("---画面右側のボタン")]
	[SerializeField] private UIButton rightButton;
	/// <summary>
	/// Write-only. The current state is read directly from rightButton.isEnabled elsewhere.
	/// </summary>
	public bool rightButtonEnable
	{
		set
		{
			this.rightButton.isEnabled = value;
		}
	}
	
	//背景画像
	[Header("---背景画像")]
	[SerializeField] private UISprite bg;
	
	//Mnuメニュースクリプトからの 次の画像に切り替える際のコールバック
	private Action<Hashtable,string> menuLoadCallback;
	
	//基準カード情報（ここでは、下限値のターン数のデータを使用する）
	private Data_card baseCard;
	//生贄に必要なマナ数
	private uint nsMana;
	//所持マナの上限値
	private uint userMana;
	//レベルの上限
	private bool isLvMax;
	
	//普通のカード合成モードか限界突破アイテムモード
	private ReinforcementMtrl reinMtrl;
	
	//状態カード合成が限界突破アイテムを選択した際の保持コール数
	private uint prevLimitCnt;
	
	//描写パターン
	private MenuGuardianDetail.eDrawPattern ePattern = MenuGuardianDetail.eDrawPattern.Reinforcement_Check;
	
	/// <summary>
	/// The base card's level at setup. SetLevel always measures the level change from this value.
	/// </summary>
	private uint nowLv = 1;

	private UILabelSetting labelSetting = new UILabelSetting();
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{		
	}
	
	void OnEnable()
	{
		if( this.rightButton.isEnabled == false ) 
		{
			
		}
	}
	
	void OnDestroy()
	{
		// The backing fields are passed directly so that labels never shown are not created just
		// to be destroyed.
		GuardiansUtil.DestroyWidget( this._getExpLabel );
		GuardiansUtil.DestroyWidget( this._lvAfterLabel );
		GuardiansUtil.DestroyWidget( this._lvBeforeLabel );
		GuardiansUtil.DestroyWidget( this._skillLabel );
		GuardiansUtil.DestroyWidget( this._skillLabelValue );
		
		for( int i = 0; i < this.limitBreakIconArray.Length; ++i )
		{
			if( this.limitBreakIconArray[i] != null )
			{
				GuardiansUtil.DestroyWidget( this._limitBreakIconArray[i] );
			}
		}
	}
	
	/// <summary>
	/// 描写指定
	/// </summary>
	/// <param name='_ePattern'>
	/// _E pattern.
	/// </param>
	public void SetDrawPattern( MenuGuardianDetail.eDrawPattern _ePattern )
	{
		// Reinforcement patterns only resize the background. Evolution_Check hides the level, EXP,
		// skill and limit-break groups and shrinks it to 160 high. Any other pattern changes
		// nothing.
		switch(_ePattern)
		{
			//強化系の場合は下の場所を１で合わせる
			case MenuGuardianDetail.eDrawPattern.Reinforcement_Check:
			case MenuGuardianDetail.eDrawPattern.Reinforcement_Material:
				this.bg.SetDimensions( 640, 226 );
				break;
			case MenuGuardianDetail.eDrawPattern.Evolution_Check:
				this.tsLimitBreak.gameObject.SetActive( false );
				this.tsLv.gameObject.SetActive( false );
				this.tsGetExp.gameObject.SetActive( false );
				this.tsSkill.gameObject.SetActive( false );
				this.bg.SetDimensions( 640, 160 );
				break;
		}
		
	}
	
	
	/// <summary>
	/// 設定を行う
	/// </summary>
	public void Setup( Data_user _user
		, Data_card _baseCard
		, Data_card _beforeCard
		, MenuGuardianDetail.eDrawPattern _ePattern
		, Action<Hashtable,string> _menuLoadCallback )
	{
		//画像切り替え用callback
		menuLoadCallback = _menuLoadCallback;
		
		ePattern = _ePattern;
		
		// Evolution_Check uses the user-only overload. For any other pattern, only the callback
		// and pattern are stored.
		switch(ePattern)
		{
		case MenuGuardianDetail.eDrawPattern.Reinforcement_Check:
			case MenuGuardianDetail.eDrawPattern.Reinforcement_Material:
				SetupData( _user , _baseCard , _beforeCard, ePattern);
				break;
			case MenuGuardianDetail.eDrawPattern.Evolution_Check:
				SetupData( _user);
				break;
		}
	}
	
	/// <summary>
	/// 基本データの入力
	/// </summary>
	private void SetupData( Data_user _user)
	{
		
		//限界突破系を削除する
		this.tsLimitBreak.gameObject.SetActive( false);
		this.tsLv.gameObject.SetActive( false );
		this.tsGetExp.gameObject.SetActive( false );
		this.tsSkill.gameObject.SetActive( false );
		this.bg.SetDimensions( 640, 160 );
		this.leftButtonLabel.text = UtilText.GetText( "Guardian_Base_Change" );
		// NGUI color tags: red when the needed mana exceeds the user's mana, white otherwise;
		// "[-]" ends the color. nsMana still holds its last value here, 0 on first setup.
		this.possessionManaLabel.text = (this.nsMana > _user.mana ? "[ff0000]" : "[ffffff]") 
			+ GuardiansUtil.GetMana( _user.mana ).ToString()
			+ "[-]";
		this.necessaryManaLabel.text = GuardiansUtil.GetMana(this.nsMana).ToString();
		this.userMana = GuardiansUtil.GetManaLimit( _user.mana );
		this.rightButtonLabel.text = UtilText.GetText("Guardian_GradeUp_Check");
		
	}
	
	/// <summary>
	/// 基本データの入力
	/// </summary>
	private void SetupData( Data_user _user
		,Data_card _baseCard
		,Data_card _beforeCard
		, MenuGuardianDetail.eDrawPattern _ePattern
		)
	{
		
		this.tsLv.gameObject.SetActive( true );
		this.tsGetExp.gameObject.SetActive( true );
		bg.SetDimensions( 640, 226 );
		
		this.reinMtrl = ReinforcementMtrl.Card;
		
		this.leftButtonLabel.text = UtilText.GetText( "Guardian_Base_Change" );
		
		this.nowLv = _baseCard.lv;
		// Max when the level has reached or passed limit_lv.
		this.isLvMax = this.nowLv >= _baseCard.limit_lv;		
		
		//普通のレベルである
		uint beforeLv =  this.isLvMax ? _baseCard.limit_lv : _baseCard.lv;
		// Both labels start equal, so LevelupCheck shows no blinking. For example, lv 30 with
		// limit 50 shows 30 and 30; lv 50 with limit 50 shows 50 and 50.
		uint afterLv = this.isLvMax ? _baseCard.limit_lv : this.nowLv;
		
		//レベル表記
		this.lvBeforeLabel.text = beforeLv.ToString();
		this.lvAfterLabel.text = afterLv.ToString();
		this.LevelupCheck(beforeLv, afterLv );
		
		this.getExpLabel.text = "0";
		
		this.possessionManaLabel.text = (this.nsMana > _user.mana ? "[ff0000]" : "[ffffff]") 
			+ GuardiansUtil.GetMana( _user.mana ).ToString()
			+ "[-]";
		
		this.necessaryManaLabel.text = GuardiansUtil.GetMana(this.nsMana);
		
		this.userMana = GuardiansUtil.GetManaLimit( _user.mana );
		
		if(this.ePattern == MenuGuardianDetail.eDrawPattern.Reinforcement_Check  )
		{
			//強化である
			this.rightButtonEnable = ( this.nsMana == 0 ? false : this.nsMana <= _user.mana );
			this.rightButtonLabel.text = UtilText.GetText("Guardian_PowerUp_Start");
		}
		else
		{
			//素材確認の場合
			this.rightButtonLabel.text = UtilText.GetText("Guardian_Body_Confirmed_Button");
			
		}
		
		
		
		// Allocated once and refilled from _baseCard on each setup. The other methods read this
		// field, so Setup must run before SetLevel or UpdateLimitBreak.
		if( this.baseCard == null) 
		{
			this.baseCard = new Data_card();
		}
		this.baseCard.CopyFrom( _baseCard );
		
		//スキル表示の場合.
		this.tsSkill.gameObject.SetActive( true);
		this.skillLabel.gameObject.SetActive( true );
		
		
		//限界突破は初期は見えないようにする
		this.tsLimitBreak.gameObject.SetActive( false);
		// Starts at 0%, or MAX text if the skill is maxed. It also hides the skill group when the
		// card has no skill master.
		SetSkillRate( 0 );
		
		if( this.baseCard.mst.limit_break_flag )
		{
			this.tsLimitBreak.gameObject.SetActive( true );
			// With no materials yet, only the card's existing limit_break_count icons light up.
			UpdateLimitBreak(0);
		}

	}
	
	/// <summary>
	/// 限界突破アイテムモードのセットアップ
	/// </summary>
	public void SetupLimitBreakItem()
	{
		// In Item mode, UpdateLimitBreak does not overwrite prevLimitCnt, so the card-mode count
		// survives the switch.
		this.reinMtrl = ReinforcementMtrl.Item;
		
		this.bg.SetDimensions( 640, 226 );
		
		this.tsLv.gameObject.SetActive( false );
		this.tsGetExp.gameObject.SetActive( false );
		this.tsSkill.gameObject.SetActive( false );
		
		//ボタンが押せなければ更新しない
		if( this.rightButton.isEnabled ) 
		{
			// Previews one extra icon for the item. Skipped while the right button is disabled.
			UpdateLimitBreak(1);		
		}
	}
	
	/// <summary>
	/// 該当のカード素材モードに戻す
	/// </summary>
	public void ActiveMaterialCardData()
	{
		//カードを素材とする場合と
		this.reinMtrl = ReinforcementMtrl.Card;
		this.tsLv.gameObject.SetActive( true );
		this.tsGetExp.gameObject.SetActive( true );
		this.tsSkill.gameObject.SetActive( true );
		this.skillLabel.gameObject.SetActive( true );
		// Restores the icons to the count last shown while in card mode.
		this.UpdateLimitBreak( this.prevLimitCnt);
	}

	/// <summary>
	/// レベルを設定する
	/// </summary>
	/// <param name='_resultLevel'>
	/// 変動後のレベル.
	/// </param>
	public void SetLevel(uint _resultLevel)
	{
		// Both ends are clamped to limit_lv. For example, nowLv 40, limit 50 and result 55 give 40
		// and 50, so the after label blinks.
		uint beforeLv = ( this.nowLv < this.baseCard.limit_lv ? this.nowLv : this.baseCard.limit_lv );
		uint afterLv = (_resultLevel < this.baseCard.limit_lv ? _resultLevel : this.baseCard.limit_lv );
		
		this.lvBeforeLabel.text = beforeLv.ToString();
		this.lvAfterLabel.text = afterLv.ToString();
		this.LevelupCheck(beforeLv, afterLv);
	}
	
	/// <summary>
	/// レベルアップのチェック
	/// </summary>
	/// <param name='_beforeLv'>
	/// _before lv.
	/// </param>
	/// <param name='_afterLv'>
	/// _after lv.
	/// </param>
	private void LevelupCheck( uint _beforeLv, uint _afterLv )
	{
		//レベルアップしている場合と、していない場合
		if( _beforeLv == _afterLv )
		{
			// Equal levels stop any blink running on this object and leave the label white and
			// fully opaque.
			this.lvAfterLabel.color = Color.white;
			iTween.Stop(this.gameObject);
			iTween.tweens.Clear();
			
			this.lvAfterLabel.alpha = 1.0f;
		}
		else
		{
			//強化された数値は緑色
			this.lvAfterLabel.color = new Color(0.26666668f, 0.9254902f, 0.49803922f, 0f );
			
			//緑色を点滅させる
			Hashtable hash = new Hashtable();
			hash.Add( "from" , 0.0f );
			hash.Add( "to" , 1.0f );
			hash.Add( "time" ,  1.0f );
			hash.Add( "looptype", iTween.LoopType.pingPong);
			hash.Add( "easetype" , iTween.EaseType.easeInOutCubic);
			// iTween calls ValuTo by name on each update, so renaming that method breaks the
			// blink. ignoretimescale keeps it running while the game is paused.
			hash.Add( "onupdate" , "ValuTo");
			hash.Add( "onupdatetarget" , this.gameObject);
			hash.Add( "ignoretimescale" , true);
			
			//トゥイーン
			iTween.ValueTo( this.gameObject , hash );	

		}
	}

	/// <summary>
	/// 透過値を適用させる
	/// </summary>
	/// <param name='_value'>
	/// _value.
	/// </param>
	public void ValuTo( float _value )
	{
		// Must stay public and take a float so iTween's by-name update can reach it.
		this.lvAfterLabel.alpha = _value;
	}
	
	/// <summary>
	/// 経験値の獲得量を設定する
	/// </summary>
	/// <param name='_sumExp'>
	/// _sum exp.
	/// </param>
	public void SetExp( uint _sumExp )
	{
		this.getExpLabel.text = GuardiansUtil.GetEXP(_sumExp);
	}
	
	/// <summary>
	/// 限界突破アイコンの数を変動させる
	/// </summary>
	/// <param name='_drawCnt'>
	/// 現在のカード枚数.
	/// </param>
	public void UpdateLimitBreak( uint _drawCnt )
	{
		this.tsLimitBreak.gameObject.SetActive( this.baseCard.mst.limit_break_flag );
		
		if( this.baseCard.mst.limit_break_flag == false )
		{
			return;
		}
		
		//現在のカード数
		uint addCnt = _drawCnt + this.baseCard.limit_break_count;
		
		//最大数を超えないように
		addCnt = ( Configuration.MAX_LIMITBREAK_COUNT < addCnt ) ? Configuration.MAX_LIMITBREAK_COUNT : addCnt;

		for( int i = 0; i < this.limitBreakIconArray.Length; ++i )
		{
			// Icon i is lit while i < addCnt. Any count of 4 or more lights all four icons.
			this.limitBreakIconArray[i].spriteName = ( i < addCnt ) ? "limit_icon_on" :"limit_icon_off" ;
		}

		//カードを選んでいるモードであれば、保持
		if( this.reinMtrl == ReinforcementMtrl.Card ) 
		{
			this.prevLimitCnt = _drawCnt;
		}
		
	}
	
	/// <summary>
	/// スキルの成功確率を適応させる
	/// </summary>
	public void SetSkillRate( int _rate )
	{
		// With no base card or no skill master, the skill group is hidden and nothing else
		// changes.
		if( this.baseCard == null || this.baseCard.mstSkill == null ) 
		{
			this.tsSkill.gameObject.SetActive( false );
			return;
		}
		
		this.tsSkill.gameObject.SetActive( true );
		this.skillLabel.gameObject.SetActive( true );
		
		if( this.baseCard.skill_lv >= this.baseCard.mstSkill.max_skill_lv )
		{
			//スキル強化完了
			this.skillLabel.enabled = false;
			// The second argument is fallback text for when the key has no entry.
			this.skillLabelValue.text = UtilText.GetText( "Guardian_Reinforcement_SkillLv_MAX", "スキルレベルMAX" );
		}
		else
		{
			//テキスト
			string format = UtilText.GetText( "Guardian_Reinforcement_Skill_Probability", "成功 {0,3}%" );
			this.skillLabel.enabled = true;
			// {0,3} right-aligns the rate in three characters, so 5 becomes "  5".
			this.skillLabelValue.text = string.Format( format, _rate);
		}
	}
	
	/// <summary>
	/// 必要なマナ数を設定する
	/// </summary>
	/// <param name='_nsMana'>
	/// _ns mana.
	/// </param>
	public void NecessarySumMana( uint _nsMana)
	{
		this.necessaryManaLabel.text = GuardiansUtil.GetMana( _nsMana );
		
		this.nsMana = _nsMana;
		
		// Only these two patterns toggle the right button. For Evolution_Check this also replaces
		// the label set in SetupData with the power-up text.
		if(this.ePattern == MenuGuardianDetail.eDrawPattern.Reinforcement_Check 
			|| this.ePattern == MenuGuardianDetail.eDrawPattern.Evolution_Check  )
		{
			
			this.possessionManaLabel.text = (this.nsMana > this.userMana ? "[ff0000]" : "[ffffff]") 
				+ GuardiansUtil.GetMana( this.userMana ) 
				+ "[-]";
			
			//強化
			this.rightButtonEnable = ( this.nsMana == 0 ? false : this.nsMana <= this.userMana );
			
			this.rightButtonLabel.text = UtilText.GetText("Guardian_PowerUp_Start");
		}
		else if( this.ePattern == MenuGuardianDetail.eDrawPattern.Reinforcement_Material )
		{
			// Material confirmation only recolors the owned mana and relabels the button; it
			// leaves the enabled state alone.
			this.possessionManaLabel.text = (this.nsMana > this.userMana ? "[ff0000]" : "[ffffff]") 
				+ GuardiansUtil.GetMana( this.userMana ) 
				+ "[-]";
			
			//強化
			this.rightButtonLabel.text = UtilText.GetText("Guardian_Body_Confirmed_Button");
			
		}
		

	}
	
	/// <summary>
	/// 左側のボタンが押下された
	/// </summary>
	public void OnLeftButtonClicked()
	{
		// Ignored while the reinforcement tutorial is in progress.
		if( TutorialManager.isNowProgress( TutorialManager.eDegreeOfProgress.Reinforcement ) )
		{
			return;
		}
	  
	    switch( this.ePattern ) 
	    {
	      case MenuGuardianDetail.eDrawPattern.Reinforcement_Check:
	      case MenuGuardianDetail.eDrawPattern.Evolution_Check: 
	        // The check screens step back; the material screen returns to the guardian list.
	        this.menuLoadCallback( null, "BackStep");
	        break;
	      
	      case MenuGuardianDetail.eDrawPattern.Reinforcement_Material: 
	      
	        if( TutorialManager.isNowProgress( TutorialManager.eDegreeOfProgress.Reinforcement ) )
		    {
			    return;
		    }
		 
	        this.menuLoadCallback( null, "MenuGuardianListReturn");
	        break;
	      
	      default:
	        break;
	    }
	}
	
	/// <summary>
	/// 右側のボタンが押下された
	/// </summary>
	public void OnRightButtonClicked()
	{
		// Disabled first so repeated taps send only one request. This method re-enables it only
		// when the insufficient-mana alert closes.
		this.rightButtonEnable = false;
		
		switch( ePattern )
		{
		case MenuGuardianDetail.eDrawPattern.Reinforcement_Check:
			
			if( this.reinMtrl == ReinforcementMtrl.Card )
			{
				// Uses the same userMana comparison that NecessarySumMana used to color the label.
				if( this.nsMana > this.userMana ) 
				{
					PopupAlert.CreateOk(UtilText.GetText("Guardian_PowerUp_Confirmation_Bar")
						, UtilText.GetText("Guardian_Mana_Insufficient")
						, ( id ) =>
					{
						//アラートを閉じると右下のボタンが押せるようになる
						this.rightButtonEnable = true;
					});
				}
				else
				{
					SoundManager.PlaySE( 6 );
					
					menuLoadCallback(null,"ApiRequest");
					
				}
				
				
			}
			else if(reinMtrl == ReinforcementMtrl.Item) 
			{
				SoundManager.PlaySE( 6 );
				// Item mode sends its own request without any mana comparison.
				menuLoadCallback(null,"ApiLimitBreakItem");
			}
			
			break;
		
		case MenuGuardianDetail.eDrawPattern.Reinforcement_Material:
			
			SoundManager.PlaySE( 6 );
			// Confirming materials goes back a step rather than sending a request.
			menuLoadCallback(null,"BackStep");
			
			break;
			
		case MenuGuardianDetail.eDrawPattern.Evolution_Check:
			
			SoundManager.PlaySE( 6 );
			menuLoadCallback(null,"ApiRequest");
			
			break;
			
		default:
			break;	
		}
	}
}
