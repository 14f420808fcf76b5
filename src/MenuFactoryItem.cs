/*
 * Shows one facility entry in the facility list: its name and level, or, for facilities with
 * status code 1, a display that alternates with the time left until reconstruction completes.
 * Start caches the localized name and hides the object. SetFactoryData fills in the data and,
 * whenever the object is inactive, reveals the item through a delayed open animation. Update
 * recomputes the remaining time each frame, and other code reads reconstructionTime, remainingTime
 * and pathNode.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 工房リストのアイテム
/// </summary>
[AddComponentMenu("Scripts/Menu/MenuFactoryItem")]
public class MenuFactoryItem : Popup
{
    /// <summary>
    /// 施設種別
    /// </summary>
    [Header("---施設種別")]
    [SerializeField]
    private int _factory_cd;

    /// <summary>
    /// 施設名UILabel
    /// </summary>
    [SerializeField, Header("---施設名UILabel")]
    private UILabel factoryName;

    /// <summary>
    /// 所要時間UILabel
    /// </summary>
    [Header("---所要時間UILabel")]
    [SerializeField]
    private UILabel time = null;
    
	/// <summary>
	/// ちびキャラ移動用パスノード
	/// </summary>
    [Header("---ちびキャラ移動用パスノード")]
    [SerializeField]
	private FactoryPathNode _pathNode;
    
    /// <summary>
    /// 施設名のテキストキー
    /// </summary>
    private string[] factoryKeyArray = new string[]
    {
            string.Empty,
            "Kingdom_Reconstruction_Compounding",
            "Kingdom_Reconstruction_Blacksmith",
            "Kingdom_Reconstruction_farm",
            "Kingdom_Reconstruction_Mine",
            "Kingdom_Reconstruction_Forest",
            "Kingdom_Reconstruction_River"
    };

    /// <summary>
    /// 施設状態コード
    /// </summary>
    private uint status_cd;
    
    public int factory_cd {
        get { return _factory_cd; }
    }
    
    public FactoryPathNode pathNode {
    	get { return _pathNode; }
    }
    public string tempFactoryName { get; private set; }

    /// <summary>
    /// 復興完了時刻
    /// </summary>
    public DateTime reconstructionTime { get; private set; }

    /// <summary>
    /// 残り時刻
    /// </summary>
    public TimeSpan remainingTime { get; private set; }

    // Use this for initialization
    void Start()
    {
        // factory_cd indexes factoryKeyArray directly, so it must stay between 0 and 6. A value of
        // 0 maps to the empty key.
        this.tempFactoryName = UtilText.GetText(this.factoryKeyArray[this.factory_cd]);
        this.gameObject.SetActive(false);
    }
    
    // Update is called once per frame
    void Update()
    {
        this.UpdateRemainingTime();
    }
    
    /// <summary>
    /// 復興完了時刻をセットし、表示処理のトリガー
    /// </summary>
    /// <param name="data_factory">施設データ</param>
    public void SetFactoryData(Data_factory data_factory) {
        if (data_factory != null) {
            this.reconstructionTime = data_factory.build_comp_date;
        	// The label combines the cached name, a space, the localized level prefix and the
        	// level number.
        	this.factoryName.text = this.tempFactoryName + " " + UtilText.GetText("Common_Lv", "Lv") + data_factory.lv;
            this.status_cd = data_factory.status_cd;
            this.UpdateRemainingTime();
        }
        
        // Only an inactive item is reopened with the animation. Later calls just refresh its
        // labels and times.
        if (!this.gameObject.activeSelf) {
            this.gameObject.SetActive(true);
            this.transform.localScale = new Vector3(0f, 0f, 1f);
            StartCoroutine(this.DelayOpen());
        }
    }
    
    /// <summary>
    ///  アイテム毎にディレイをかけて表示
    /// </summary>
    public IEnumerator DelayOpen() {
        // The delay grows with factory_cd so items appear one after another. For example, code 3
        // waits 0.05 + 0.3 = 0.35 s.
        yield return new WaitForSeconds(0.05f + 0.1f * this.factory_cd); 
        this.isLockOnOff = false;
        OnOpen();
    }
    
    /// <summary>
    /// ラベルの表示を切り替える
    /// </summary>
    private void UpdateRemainingTime() {
        var factoryVisbile = true;
        // Recomputed each frame against local time. Once the completion time passes, the span
        // becomes negative.
        this.remainingTime = this.reconstructionTime - DateTime.Now;
        
        // 施設状態コードが1の場合、240フレーム周期のうち前半120フレームは
        // 施設名の代わりに残り時間（または復興完了）を表示する
        if (this.status_cd == 1 && Time.frameCount % 240 < 120) {
            factoryVisbile = false;
            
            if (this.IsTotalSeconds()) {
                this.time.text = UtilText.GetText("Kingdom_Reconstruction_Finish", "復興完了");
            } else {
                this.time.text = this.GetRemainingTimeDHMS();
            }
        }
        
        
        // With any status code other than 1, the name always shows and the time label stays
        // hidden.
        this.factoryName.gameObject.SetActive(factoryVisbile);
        this.time.gameObject.SetActive(!factoryVisbile);
    }
    
    /// <summary>
    /// True once the completion time has been reached or passed.
    /// </summary>
    public bool IsTotalSeconds() {
        return this.remainingTime.TotalSeconds <= 0;
    }
    
    private string GetRemainingTimeDHMS() {
        // From one day up, only the day count shows: 1 day 5 h gives "01" plus the day text. Below
        // a day it shows hh:mm:ss, such as 02:03:04 for 2 h 3 m 4 s.
        if (this.remainingTime.Days > 0) {
            return this.remainingTime.Days.ToString("00") + UtilText.GetText("Common_DataTime_Day", "日");
        }
        
        return this.remainingTime.Hours.ToString("00") + ":" + this.remainingTime.Minutes.ToString("00") + ":" + this.remainingTime.Seconds.ToString("00");
    }
    
    public string GetFactoryName() {
    	return this.factoryName.text;
    }
}
