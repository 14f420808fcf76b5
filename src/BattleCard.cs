/*
 * Runs one card slot in the battle hand. Initilize derives the card's stats, energy costs and
 * sprite layout from its card data, sub-deck and player abilities, or shows a blank, unclickable
 * slot when the data is null. Each frame, ActionUpdate refills energy while charging is on and
 * switches the skill flash against the shared rush gauge. Attacks, guards and outside reductions
 * spend nowEnergy; reaching zero or below locks the card, with a chain animation and tap marker,
 * until a full recharge or the start of violation time unlocks it. lockFlag, nowEnergy and
 * chargeEnergyFlag are the state that the actions check, and Save/Resume carry them across a
 * restore.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleCard : MonoBehaviour {
	public enum eAcceptType{
		Normal,
		Tutorial,
	}
	public Transform root;
	public Transform card;
	public bool emptyFlag{get;set;}
	public int cardNo{get;set;}
	public bool acceptFlag;
	
	public UIButton button;
	public ButtonLongPressCheck btLongPress;
	public FlashSprite flashSprites_card;
	public UISprite cardSprite;
	public UISprite weaponIcon;
	public UISprite cardFrame;
	public GameObject selectFrame;
	public UILabel useSkillCountLabel;
	public GameObject useSkillWindow;
	public BoxCollider2D buttonCollider;
	
	public GameObject rightWeaponModel{get;set;}
	public GameObject leftWeaponModel{get;set;}
	public GameObject motionData{get;set;}
	
	public BattleCardChain cardChain;
	
	public BattleCardTapMarker targetMkPref;
	private BattleCardTapMarker targetmk;
	
	public UtilGauge energyGauge;
	
	private BattlePlayer battlePlayer;
	/// <summary>
	/// Receives cardNo the next time energy reaches maxEnergy, then is cleared, so it fires at most
	/// once per registration.
	/// </summary>
	private System.Action<int> onceSPDMaxCallback;
	private bool isLongPressFlag;
	/// <summary>
	/// Set when energy drops to zero or below. While set, attacks, guards, energy reductions and
	/// skill-chain changes are refused, and CheckAvailable reports false.
	/// </summary>
	private bool lockFlag;
	/// <summary>
	/// Records why the card was disabled. A Tutorial disable can only be lifted by a ChangeAccept
	/// call that also passes Tutorial.
	/// </summary>
	private eAcceptType acceptType;
	
	public Data_card data_card{get;private set;}
	public Data_deck sub_deck{get;private set;}
	private uint _atk;
	private uint _def;
	private uint _hp;
	private uint _energy;

	/// <summary>
	/// Per-use energy costs, computed in Initilize after the ability's cut. They are public fields,
	/// so outside code can also write them.
	/// </summary>
	public uint _attack_energy;
	public uint _guard_energy;
	public uint _abilityDefEneCut;

	public byte weaponType {
		get {
			return ((byte)this.data_card.mst.weapon_cd);
		}
	}

	public uint atk {
		get {
			return _atk;
		}
	}

	public uint def {
		get {
			return _def;
		}
	}

	public uint hp {
		get {
			return _hp;
		}
	}

	public uint energy {
		get {
			return _energy;
		}
	}

	public byte attr {
		get {
			return ((byte)this.data_card.mst.element_cd);
		}
	}

	public int knockback_rate {
		get {
			return ((int)this.data_card.mst.knockback_rate);
		}
	}

	public float skill_param {
		get {
			return((float)this.data_card.skill_param);
		}
	}

	public float skill_param_percent {
		get {
			return (float)this.data_card.skill_param / 100f;
		}
	}

	public uint change_in_status_rate {
		get {
			return this.data_card.mst.change_in_status_rate;
		}
	}
	
	public byte change_in_status_cd {
		get {
			return ((byte)this.data_card.mst.change_in_status_cd);
		}
	}
	
	public mst_leader_skill leader_skill {
		get {
			return this.data_card.mstLeaderSkill;
		}
	}

	public uint attack_energy {
		get {
			return _attack_energy;
		}
	}

	public uint guard_energy {
		get {
			return _guard_energy;
		}
	}

	public int forcedResetGuardProb{
		get{
			return Configuration.FORCED_RESET_GUARD_PROB[this.data_card.mst.weapon_cd];
		}
	}

	public byte guardian_arts_cd {
		get {
			return ((byte)this.data_card.mst.guardian_arts_cd);
		}
	}

	/// <summary>
	/// Multiplies the battle delta time in both charging and the continuous guard drain. 1.0 is
	/// normal speed.
	/// </summary>
	public float timeRate{get;set;}
	/// <summary>
	/// The gauge is given maxEnergy - nowEnergy, so it shows the spent part rather than the
	/// remaining part.
	/// </summary>
	public float nowEnergy{get;set;}
	public float maxEnergy{get;set;}
	protected bool useSkillFlag {get;set;}
	protected bool chargeEnergyFlag {get;set;}

	/// <summary>
	/// True when the last Selected call switched the equipped card. TapSkillStart then ignores that
	/// tap, so switching cards cannot also fire a skill.
	/// </summary>
	private bool equipnewCard;
	/// <summary>
	/// Sprite height recorded on the first Initilize. Later calls add the border padding to this
	/// value instead of to an already grown height.
	/// </summary>
	private int baseCardHeight = -1;
	
	public UIAtlas cardAtlas {
		get {
			return this.cardSprite.atlas;
		}
	}
	public string cardSpriteName {
		get {
			return this.cardSprite.spriteName;
		}
	}

	public GameObject effectPref;

	/// <summary>
	/// Must run before SetPlayer and BattleStart. It resets the lock, charging, accept and marker
	/// state, so it can reuse a slot for new card data.
	/// </summary>
	public void Initilize(int no, Data_card dataCard, Data_deck sub, CardAtlas cardAtlas, GameObject rightWpModel, GameObject leftWpModel, GameObject motion){
		cardNo = no;
		this.gameObject.name += cardNo;

		data_card = dataCard;
		this.sub_deck = sub;
		
		rightWeaponModel = rightWpModel;
		leftWeaponModel = leftWpModel;
		motionData = motion;
		
		acceptFlag = true;
		this.onceSPDMaxCallback = null;

		btLongPress.Initalize();
		btLongPress.CheckLongPressInit(StartLongPress);
		btLongPress.SetLongPressEndCallback(EndLongPress);
		isLongPressFlag = false;
		chargeEnergyFlag = false;
		
		timeRate = 1.0f;
		
		lockFlag = false;
		targetmk = null;
		
		acceptType = eAcceptType.Normal;
		
		string setAtlasName = string.Empty;
		// A real card turns its UI and collider on. The else branch sets up a blank slot with a
		// full 1/1 energy gauge and every input disabled.
		if(this.data_card != null){
			
			this.emptyFlag = false;
			weaponIcon.enabled = true;
			cardFrame.enabled = true;
			button.enabled = true;
			useSkillWindow.SetActive(true);
			buttonCollider.enabled = true;

			// Each stat is the card value plus the sub-deck bonus for this slot plus the ability
			// bonus for the card's action code.
			var ability = SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.playerAbility;
			_atk = (uint)((uint)data_card.atk + sub_deck.GetSubAtk(no) + ability.AppendAtk(data_card.mst.action_cd));
			_def = (uint)((uint)data_card.def + sub_deck.GetSubDef(no) + ability.AppendDef(data_card.mst.action_cd));
			_hp = (uint)((uint)data_card.hp + sub_deck.GetSubHp(no) + ability.AppendHp(data_card.mst.action_cd));

			// The cost is reduced by the ability's fraction. For example, base 30 with a cut of
			// 0.2 gives 30 - 6 = 24. A negative result becomes 1, but exactly 0 is kept.
			int attackEnergy = (int)data_card.mst.attack_energy - (int)((float)data_card.mst.attack_energy * ability.CutAtkEnergy(data_card.mst.action_cd));
			_attack_energy = (uint)(attackEnergy < 0 ? 1 : attackEnergy);

			int defEnergy = (int)data_card.mst.guard_energy - (int)((float)data_card.mst.guard_energy * ability.CutDefEnergy(data_card.mst.action_cd));
			_guard_energy = (uint)(defEnergy < 0 ? 1 : defEnergy);

			// Capacity grows by the ability's fraction. For example, energy 100 with 0.1 gives
			// 110. The card starts full at this value.
			int recoverEnergy = (int)data_card.energy + (int)((float)data_card.energy * ability.AppendRecoverEnergy(data_card.mst.action_cd));
			_energy = (uint)(recoverEnergy < 0 ? 1 : recoverEnergy);

			float energy = (float)_energy;
			this.maxEnergy = energy;
			this.nowEnergy = energy;
			// The second argument is the spent amount, which is 0 here because nowEnergy equals
			// maxEnergy.
			energyGauge.Initialize(maxEnergy, maxEnergy - nowEnergy);
			setAtlasName = GuardiansUtil.GetTexCardName(data_card.mst_card_id);
			weaponIcon.spriteName = GuardiansUtil.GetWeaponIconName2(data_card.mst);
			cardFrame.spriteName = GuardiansUtil.GetThumbnailCardFrameName2(attr);
			useSkillCountLabel.text = data_card.skill_rush.ToString();

			cardChain.Initilize();
		} else {
			this.emptyFlag = true;
			setAtlasName = Configuration.CARD_BLANK_NAME;
			float energy = 1.0f;
			this.maxEnergy = energy;
			this.nowEnergy = energy;
			energyGauge.Initialize(1.0f, 1.0f);
			weaponIcon.enabled = false;
			cardFrame.enabled = false;
			button.enabled = false;
			useSkillWindow.SetActive(false);
			buttonCollider.enabled = false;
		}
		cardSprite.atlas = cardAtlas.GetAtlas(setAtlasName);
		button.normalSprite = setAtlasName;

		// Half the height surplus becomes the top and bottom border. For example, a 128-tall,
		// 96-wide sprite gives num = 16. The Invisible top and bottom types hide those bands, and
		// the widget grows by 32 to keep the visible part's proportions.
		var spriteData = cardSprite.GetAtlasSprite();
		var num = (int)((spriteData.height - spriteData.width) / 2);
		spriteData.SetBorder(0, num, 0, num);

		cardSprite.type = UIBasicSprite.Type.Advanced;
		cardSprite.topType = UIBasicSprite.AdvancedType.Invisible;
		cardSprite.bottomType = UIBasicSprite.AdvancedType.Invisible;
		if(baseCardHeight < 0){
			baseCardHeight = cardSprite.height;
		}
		cardSprite.height = baseCardHeight + num * 2;

		// A newly initialized card starts with its selection frame hidden.
		DisarmCard();
	}

	public void SetPlayer(BattlePlayer bPlayer){
		this.battlePlayer = bPlayer;
	}
	
	/// <summary>
	/// Blank slots lose input again here, in case something re-enabled it after Initilize.
	/// </summary>
	public void BattleStart () {
		if(data_card == null){
			this.button.enabled = false;
			buttonCollider.enabled = false;
		}

		StopCoroutine("CheckSkillsActivate");
	}
	
	public void ActionUpdate(BattleChangeInStateManager stateMgr){
		//単に、晶力に空きがあるとチャージされる
		if(this.chargeEnergyFlag){
			this.EnergyCharge(stateMgr);
		}
		// The skill flash is checked every frame, even when the card is not charging.
		UpdateUseSkill();
	}
	
	private void UpdateUseSkill(){
		var bpMgr = SingletonMonoBehaviour<BattlePlayerManager>.Instance;
		if(data_card != null){
			int ragePoint = bpMgr.rushSystem.GetNowSkillPoint();

			// During violation time the required rush points are halved and rounded up. For
			// example, skill_rush 5 needs 3.
			int necomount = bpMgr.myPlayer.IsViolationTime() ? (int)Mathf.Ceil((float)data_card.skill_rush / 2f) : (int)data_card.skill_rush;

			// The flag and the flash change only on a threshold crossing, so the flash is not
			// restarted every frame.
			if(ragePoint >= necomount && !useSkillFlag){
				useSkillFlag = true;
				StartFlash();
			} else if(ragePoint < necomount && useSkillFlag) {
				useSkillFlag = false;
				EndFlash();
			}
		}
	}
	
	/// <summary>
	/// A maxEnergy of 0 skips charging entirely.
	/// </summary>
	private void EnergyCharge(BattleChangeInStateManager stateMgr){
		if(maxEnergy != 0f){
			float dt = SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true) * timeRate;
			
			float addEnergy = Configuration.ENERGY_RECIVERY_AMOUNT * dt;
			// The base rate times dt is scaled by the state multiplier, and a flat state bonus per
			// second is added. The sum is tripled while armor break is in its Update state, then
			// the leader skill can adjust it.
			addEnergy = addEnergy * stateMgr.CalcMultiplicatioSpd() + stateMgr.CalcAddSpd() * dt;
			if(SingletonMonoBehaviour<BattleManager>.Instance.abState == BattleManager.eArmorBreakState.Update){
				addEnergy *= 3f;
			}
			addEnergy = battlePlayer.leaderSkill.CalcAddEnergy(battlePlayer, addEnergy);
			nowEnergy += addEnergy;
			
			// Overflow is clamped. Charging then stops, the once-callback fires, and a locked card
			// unlocks with its animation.
			if(nowEnergy >= maxEnergy){
				nowEnergy = maxEnergy;
				StopChargeEnergy();
				EnergyMax();
				if(lockFlag){
					UnLock();
				}
			}
			
			SetEnergyGauge();
		}
	}

	/// <summary>
	/// Fills energy at once. With runUnlockProduction false, the lock is cleared silently, without
	/// the sound, the chain animation or the marker handling in UnLock.
	/// </summary>
	public void AllEnergyCharge(bool runUnlockProduction = true) {
		if(maxEnergy != 0f){
			nowEnergy = maxEnergy;
			SetEnergyGauge();
			StopChargeEnergy();
			
			// A full card no longer needs the tap marker, so it is removed if this card is the one
			// selected.
			if(battlePlayer.nowSelectCard == this) {
				battlePlayer.DeleteCardTapMarker();
			}
			
			if (runUnlockProduction) {
				if(lockFlag){
					UnLock();
				}
			} else {
				lockFlag = false;
			}
		}
	}
	
	/// <summary>
	/// Player input is ignored while auto play is running.
	/// </summary>
	public void OnSelected(){
		if(SingletonMonoBehaviour<BattleAutoPlayController>.Instance != null && SingletonMonoBehaviour<BattleAutoPlayController>.Instance.IsPlay()){
			return;
		}
		Selected();
	}

	public void Selected() {
		// SelectCard reports whether the equipped card changed. Only a change spawns the switch
		// effect.
		equipnewCard = battlePlayer.SelectCard(this);
		if(equipnewCard){
			// カード切り替え時にエフェクトを出す処理
			GameObject obj = (GameObject)GameObject.Instantiate(effectPref);
			obj.SetActive(true);

			var control = obj.GetComponent<BTCardorWeaponEff>();
			control.Tween2D(battlePlayer,this);
		}
		
		// The marker is rebuilt so that it shows only for a locked selected card.
		battlePlayer.DeleteCardTapMarker();
		if(lockFlag){
			battlePlayer.DispCardTapMarker();
		}
	}
	
	public void OnAttack() {
		if (lockFlag) {
			return;
		}
		if(battlePlayer.disableAttack){
			return;
		}
		battlePlayer.OnAttack(this);
	}
	
	/// <summary>
	/// UseGuard is passed to CheckUseGuard and is also called directly when the check succeeds.
	/// Either way, the guard stops charging and calls the player's OnGuard.
	/// </summary>
	public bool OnGuard() {
		bool check = false;
		if (lockFlag) {
			check = false;
		} else {
			check = battlePlayer.CheckUseGuard(UseGuard);
			if(check){
				UseGuard();
			}
		}
		return check;
	}
	
	public void EquipCard(){
		selectFrame.SetActive (true);
		SingletonMonoBehaviour<BattleManager>.Instance.ChangeAttackButtonCard (cardNo);
	}
	
	public void DisarmCard(){
		selectFrame.SetActive (false);
	}
	
	/// <summary>
	/// Returns false only when locked. During violation time attacks are free but still resume
	/// charging. The card locks once energy is zero or below.
	/// </summary>
	public bool UseCardAttack() {
		if (lockFlag) {
			return false;
		}

		if (!SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.IsViolationTime()) {
			nowEnergy -= attack_energy;
		}
		ResumeChargeEnergy();
		SetEnergyGauge();
		
		if (nowEnergy <= 0f) {
			Lock();
		}
		
		return true;
	}
	
	protected void EnergyMax(){
		if(this.onceSPDMaxCallback != null){
			this.onceSPDMaxCallback(this.cardNo);
			this.onceSPDMaxCallback = null;
		}
	}
	
	public bool CheckAvailable(){
		if(lockFlag){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Works only while enough rush points are held. The same halved-or-full cost used for the
	/// flash is deducted after the player accepts the skill, and the use is then sent to the
	/// opponent.
	/// </summary>
	public void UseSkillStart() {
		if(!this.useSkillFlag){
			return;
		}
		
		var bpMgr = SingletonMonoBehaviour<BattlePlayerManager>.Instance;
		battlePlayer.SelectCard(this);
		bool check = battlePlayer.UseSkill(this);
		
		if(check){
			int ragePoint = bpMgr.myPlayer.IsViolationTime() ? (int)Mathf.Ceil((float)data_card.skill_rush / 2f) : (int)data_card.skill_rush;
			bpMgr.rushSystem.ReductionSkill(ragePoint);

			// カード切り替え時にエフェクトを出す処理
			GameObject obj = (GameObject)GameObject.Instantiate(effectPref);
			obj.SetActive(true);

			var control = obj.GetComponent<BTCardorWeaponEff>();
			control.Tween2D(battlePlayer,this);
			// スキル
			SoundManager.PlaySE(3002);

			//スキル使用を相手に送信
			BattleManager.photon.SendPlayerSkill(battlePlayer.user_id, cardNo);
		}
	}
	
	public void UseSkillCancel() {
	}
	
	private void SkillReset() {
	}
	
	private void UseGuard() {
		StopChargeEnergy();
		battlePlayer.OnGuard();
	}

	/// <summary>
	/// Drains a per-weapon amount per second of scaled time while a guard is held. It returns false
	/// when energy runs out but does not lock; that is left to the caller.
	/// </summary>
	public bool ConsumeGuardEnergy() {
	   // ガードの継続で消費する量
		float guardContinuedConsumption = GuardiansUtil.GetGuardContinuedConsumption((Configuration.eWeaponCd)weaponType);
		nowEnergy -= guardContinuedConsumption * (SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true) * timeRate);
		
		SetEnergyGauge();
		
		if (nowEnergy <= 0f) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// The initial guard cost is charged as a lump sum. Running out locks the card and reports
	/// failure.
	/// </summary>
	public bool Guard() {
		nowEnergy -= guard_energy;
		
		SetEnergyGauge();
		
		if (nowEnergy <= 0f) {
			Lock();
			return false;
		}
		return true;
	}
	
	public void EndGuard() {
		ResumeChargeEnergy();
	}
	

	/// <summary>
	/// Outside energy damage is ignored on a card that is already locked, so it cannot be drained
	/// further below zero.
	/// </summary>
	public void ReduceEnergy(float energyValue){
		if(lockFlag){
			return;
		}
		nowEnergy -= energyValue;
		ResumeChargeEnergy();
		
		SetEnergyGauge();
		
		if (nowEnergy <= 0f) {
			Lock();
		}
	}
	
	/// <summary>
	/// Negative energy is lifted to 0, any lock is released, and the label shows the halved skill
	/// cost, for example 5 → 3.
	/// </summary>
	public void StartViolation(){
		if (nowEnergy <= 0f) {
			nowEnergy = 0f;
		}
		SetEnergyGauge();
		
		if (lockFlag) {
			UnLock();
		}
		
		useSkillCountLabel.text = Mathf.Ceil((float)data_card.skill_rush / 2f).ToString();
		TweenBig(useSkillCountLabel.gameObject);
	}

	public void EndViolation(){
		useSkillCountLabel.text = data_card.skill_rush.ToString();
		TweenBig(useSkillCountLabel.gameObject);
	}

	private void TweenBig(GameObject obj){
		iTween.ScaleFrom(obj, 
						 iTween.Hash("scale",new Vector3(2f,2f,0),
									 "time",0.3f,
									 "easetype","easeOutQuad",
						             "islocal", true,
						             "ignoretimescale",true));
	}

	//スキル誤発動防止に使用
	private void OnTap(){
		 TapSkillStart();
	}
	
	private void TapSkillStart() {
		// A tap fires the skill only on the already selected card, and not on the tap that just
		// equipped it. It also needs the skill to be ready, auto play to be off, and the player to
		// allow a skill.
		if( battlePlayer.nowSelectCard.cardNo != this.cardNo ) {
			return;
		}
		
		if(equipnewCard){
			return;
		}
		
		if(!this.useSkillFlag){
			return;
		}
		if(SingletonMonoBehaviour<BattleAutoPlayController>.Instance != null && SingletonMonoBehaviour<BattleAutoPlayController>.Instance.IsPlay()){
			return;
		}
		if(battlePlayer.CheckUseSkill()) {
			UseSkillStart();
		}
	}
	
	protected void SetEnergyGauge(){
		if(energyGauge != null){
			energyGauge.SetValue(maxEnergy - nowEnergy);
		}
	}
	private void StartFlash(){
		flashSprites_card.StartFlash();
	}
	private void EndFlash(){
		flashSprites_card.EndFlash();
	}
	
	private void StartPress() {
		isLongPressFlag = false;
		OnSelected();
		SoundManager.PlaySE(1015);
	}

	
	/// <summary>
	/// isLongPressFlag stops the skill window from being opened again during the same press.
	/// StartPress clears it.
	/// </summary>
	private void StartLongPress() {
		if(!isLongPressFlag) {
			SingletonMonoBehaviour<BattleManager>.Instance.DispSkillWindow(data_card.mstSkill.skill_name, data_card.mstSkill.description);
			isLongPressFlag = true;
		}
	}
	
	// long press 終了時にスキル欄閉じる
	private void EndLongPress(){
		// カード元に戻す
		root.localScale = Vector3.one;

		SingletonMonoBehaviour<BattleManager>.Instance.HideSkillWindow();
	}
	
	public void OnceFlash() {
		flashSprites_card.OnceFlash();
	}
	
	public void ChangeAccept(bool accept, eAcceptType _acceptType){
		
		// While the card is disabled in Tutorial mode, a call that passes Normal is ignored. Blank
		// slots never change their accept state.
		if(this.acceptType == eAcceptType.Tutorial && !acceptFlag && acceptType != _acceptType){
			Debug.Log("ChangeAccept return");
			return;
		}
		
		if(data_card != null){
			acceptFlag = accept;
			if (this.acceptFlag) {
				this.cardSprite.alpha = 1.0f;
				this.button.isEnabled = true;
				acceptType = eAcceptType.Normal;
			} else {
				this.cardSprite.alpha = 0.5f;
				this.button.isEnabled = false;
				acceptType = _acceptType;
			}
		}
	}
	
	
	
	/// <summary>
	/// Skill-chain visuals are left alone on an energy-locked card, so they cannot hide or reopen
	/// the lock chain.
	/// </summary>
	public void SkillLock(){
		if(!lockFlag){
			cardChain.Lock();
		}
	}
	public void SkillUnLock(){
		if(!lockFlag){
			cardChain.Unlock();
		}
	}
	private void Lock() {
		lockFlag = true;
		battlePlayer.DispCardTapMarker();
		this.LockAnim();
	}
	
	/// <summary>
	/// allLockFlag marks a group lock. It plays no sound and skips cards that are already locked. A
	/// single lock always plays the sound and the animation.
	/// </summary>
	public void LockAnim(bool allLockFlag = false) {
		if(data_card == null){
			return;
		}
		if(!allLockFlag){
			SoundManager.PlaySE(1011);
			cardChain.Lock();
		} else if(!lockFlag){
			cardChain.Lock();
		}
	}
	
	
	private void UnLock() {
		lockFlag = false;
		if(battlePlayer.nowSelectCard == this) {
			battlePlayer.DeleteCardTapMarker();
		}
		this.UnLockAnim();
	}
	
	
	/// <summary>
	/// Mirrors LockAnim: a single unlock plays its sound, while a group unlock affects only cards
	/// that are not locked.
	/// </summary>
	public void UnLockAnim(bool allLockFlag = false) {
		if(data_card == null){
			return;
		}
		if(!allLockFlag){
			SoundManager.PlaySE(1013);
			cardChain.Unlock();
		} else if(!lockFlag){
			cardChain.Unlock();
		}
	}
	
	
	public void StopChargeEnergy(){
		this.chargeEnergyFlag = false;
	}
	
	public void ResumeChargeEnergy(){
		this.chargeEnergyFlag = true;
	}
	
	
	/// <summary>
	/// Locked cards never keep a marker. At most one marker exists per card, and repeated calls
	/// reuse it.
	/// </summary>
	public void CreateTapMarker(){
		if(lockFlag) {
			 if(this.targetmk != null) {
				    DeleteTapMarker();
			 }
			 return;
		}
		if (this.targetmk == null) {
			targetmk = (BattleCardTapMarker)GameObject.Instantiate(this.targetMkPref);
			targetmk.transform.parent = this.transform;
			targetmk.transform.localPosition = Vector3.zero;
			targetmk.transform.localEulerAngles = Vector3.zero;
			targetmk.transform.localScale = Vector3.one;
			
			// In the tutorial, when the card is drawn at depth 1000 or higher, the marker sprites
			// are raised by the same 1000 to stay above it.
			if (SingletonMonoBehaviour<BattleTutorial>.isInstance
				 && this.cardSprite.depth >= 1000) {
				var sprites = targetmk.GetComponentsInChildren<UISprite>(true);
				foreach (var s in sprites) {
					s.depth += 1000;
				}
			}
		}
	}
	
	public void UpMark(float val){
		if (targetmk != null) {
			targetmk.UpMark(val);			
		}
	}
	
	public void DownMark(float val){
		if (targetmk != null) {
			targetmk.DownMark(val);			
		}
	}
	
	public void DeleteTapMarker(){
		if (targetmk != null) {
			Destroy(targetmk.gameObject);
			targetmk = null;
		}
	}

	/// <summary>
	/// Longsword and Bow hit twice. All other weapon codes hit once.
	/// </summary>
	public int GetHitCount(){
		int count = 1;

		var weapon = (Configuration.eWeaponCd)this.data_card.mst.weapon_cd;
		switch(weapon){
		case Configuration.eWeaponCd.Sword:		// 剣
		case Configuration.eWeaponCd.Axe:		// 斧
		case Configuration.eWeaponCd.Spear:		// 槍
			break;
		case Configuration.eWeaponCd.Longsword:		// 大剣
		case Configuration.eWeaponCd.Bow:		// 弓
			count = 2;
			break;
		default:
			break;
		}

		return count;
	}

	/// <summary>
	/// Combo numbers from 1 are mapped to table columns from 0, and 0 also maps to 0. The ability's
	/// third-attack boost applies to column 2, which is combo 3.
	/// </summary>
	public uint GetBreakPoint(int motionCombo){
		if(motionCombo > 0){
			motionCombo--;
		}

		return(Configuration.ADD_BREAK_POINT[(int)this.data_card.mst.weapon_cd, motionCombo] + (uint)(motionCombo == 2 ? SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.playerAbility.ThirdAtkBreakBoost(data_card.mst.action_cd) : 0));
	}

	/// <summary>
	/// Uses the same combo-to-column mapping as GetBreakPoint. The ability's skill-gauge bonus is
	/// added to every hit.
	/// </summary>
	public int GetAddSkillPoint(int motionCombo){
		if(motionCombo > 0){
			motionCombo--;
		}
		
		return(Configuration.ADD_SKILL_POINT[(int)this.data_card.mst.weapon_cd, motionCombo] + (SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.playerAbility.AppendSkillGaugeUp(data_card.mst.action_cd)));
	}

	/// <summary>
	/// Uses the same combo mapping. The chain boost is added only at column 2, which is combo 3.
	/// </summary>
	public int GetAddChainPoint(int motionCombo){
		if(motionCombo > 0){
			motionCombo--;
		}
		
		return(Configuration.ADD_CHAIN_POINT[(int)this.data_card.mst.weapon_cd, motionCombo] + (motionCombo == 2 ? SingletonMonoBehaviour<BattlePlayerManager>.Instance.myPlayer.playerAbility.ThirdAtkChainBoost(data_card.mst.action_cd) : 0));
	}

	public bool CheckUseSkill(){
		return this.useSkillFlag;
	}
	
	public bool CheckAttackSkill(){
		bool check = false;
		switch((BattleSkillBase.eSkillType)this.data_card.mstSkill.skill_type_cd){
		case BattleSkillBase.eSkillType.DamageFixedValue: 				//指定した値の固定ダメージを与える
		case BattleSkillBase.eSkillType.DamageFixedValueAtkPlus:		//指定した値の固定ダメージをATKプラスを含めて相手に与える。
		case BattleSkillBase.eSkillType.DamageAtkParcent: 				//自身の攻撃力の割合ダメージを与える
		case BattleSkillBase.eSkillType.DamageValueAndBadStatys: 		//指定した値の固定ダメージを与え、特定の状態異常を指定した確率で付与する
		case BattleSkillBase.eSkillType.DamageValueAtkAndBadStatus: 	//指定した値の固定ダメージをATKプラスを含めて相手に与え、特定の状態異常を指定した確率で付与する
		case BattleSkillBase.eSkillType.DamageParcentAndBadStatus: 		//自身の攻撃力の割合ダメージを与えデバフを付与
			check = true;
			break;
		default:
			break;
		}
		
		return check;
	}
	
	public void SetOnceSPDMaxCallback(System.Action<int> onceCallback){
		this.onceSPDMaxCallback = onceCallback;
	}
	
	/// <summary>
	/// Raises the stat by param percent, truncated. For example, 200 with 15 gives 230. Repeated
	/// calls compound.
	/// </summary>
	public void CalcMultiplyAtk(uint param){
		_atk += (uint)((_atk * param) / 100f);
	}
	
	public void CalcMultiplyDef(uint param){
		_def += (uint)((_def * param) / 100f);
	}
	
	public void CalcMultiplyHP(uint param){
		_hp += (uint)((_hp * param) / 100f);
	}
	
	/// <summary>
	/// Raises capacity by a percentage and updates maxEnergy, but leaves nowEnergy unchanged.
	/// </summary>
	public void CalcMultiplySpeed(uint param){
		_energy += (uint)((_energy * param) / 100f);
		maxEnergy = (float)_energy;
	}
	
	/// <summary>
	/// These keys must match the ones read in Resume.
	/// </summary>
	public Dictionary<string,object> Save(){
        return new Dictionary<string, System.Object>() {
            { "timeRate", timeRate }, 
			{ "nowEnergy", nowEnergy }, 
			{ "maxEnergy", maxEnergy }, 
			{ "lockFlag", lockFlag }, 
			{ "chargeEnergyFlag", chargeEnergyFlag }, 
        };
    }

	/// <summary>
	/// Restores only the energy, lock and charging state. The gauge and chain visuals are not
	/// refreshed here.
	/// </summary>
	public void Resume(object json){
        DataBase db = new DataBase( json );
        timeRate = db.getValue<float>( "timeRate" );
        nowEnergy = db.getValue<float>( "nowEnergy" );
        maxEnergy = db.getValue<int>( "maxEnergy" );
        lockFlag = db.getValue<bool>( "lockFlag" );
        chargeEnergyFlag = db.getValue<bool>( "chargeEnergyFlag" );
    }


	public void DebugLog_Cardparameter(){
		Debug.Log("---------");
		Debug.Log("cardNo : " +cardNo+"\natk : "+this._atk+"\ndef : "+this._def+"\n");
	}
}
