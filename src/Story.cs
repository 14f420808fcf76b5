/*
 * Plays a scripted story scene. Start loads the story's command list into StoryData. Each entry is
 * an argument array whose first element names one of the private coroutine methods below, and
 * Update runs these commands one at a time through StartCoroutineWait and WaitCoroutine. A command
 * starts only when no tracked command is running, isWait is false and the message scroll panel has
 * settled on the newest balloon. The commands share tapSkipInvalid, isWait, the next balloon slot,
 * the character slots and the lists of playing voices and sound effects. Taps go to TapSkip, the
 * skip button changes magnification, and the static callback runs once the last command has
 * finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class Story : MonoBehaviour
{
    // 吹き出しの高さ。事前に決まっている
    [SerializeField,Header("===吹き出しの高さ メッセージ")]
    float messageBalloonHeight = 150.0f;
    /// <summary>
    /// Fixed slot size for an item balloon: itemballoon advances nextBalloonPositionY by this value
    /// and scrolls the panel up by the same amount.
    /// </summary>
    [SerializeField, Header("===吹き出しの高さ アイテム")]
    float itemBalloonHeight = 140.0f;
    /// <summary>
    /// Fixed slot size for a cut-in balloon, used by cutinballoon the same way as the item height.
    /// </summary>
    [SerializeField, Header("===吹き出しの高さ カットイン")]
    float cutinBalloonHeight = 290.0f;
    /// <summary>
    /// Added twice to a monologue's measured height. With the default of 15, a 100-unit balloon
    /// gets a 130-unit slot.
    /// </summary>
    [SerializeField, Header("===モノローグ吹き出しの上下に付与する間隔")]
    float monologueBalloonSpace = 15.0f;
    /// <summary>
    /// Slot height for the button command, handled like the balloon heights.
    /// </summary>
    [SerializeField, Header("===ボタンの高さ")]
    float buttonHeight = 75.0f;

    // 画面外の、キャラクター登場 スタート位置
    [SerializeField, Header("===キャラクター登場時の、開始位置(画面外の)X座標")]
    float characterOutScreenX = 500.0f;

    // キャラクター表示位置
    [SerializeField,Header("===キャラクター表示位置 左")]
    Vector2 leftCharacterPosition;
    [SerializeField,Header("===キャラクター表示位置 中央")]
    Vector2 centerCharacterPosition;
    /// <summary>
    /// Start stores the left, right and center vectors at indices 1, 2 and 3 of charaPosList. This
    /// matches ePosition.Left, Right and Center, so the center vector comes after the right one.
    /// </summary>
    [SerializeField,Header("===キャラクター表示位置 右")]
    Vector2 rightCharacterPosition;

    // 表示位置リスト（インデックスは表示位置、0は未使用）
    List<Vector2> charaPosList = new List<Vector2>();

    // キャラクター登場中の表示リスト
    List<StoryCharacter> charaList = new List<StoryCharacter>() { null, null, null, null };

    // アニメーション時間
    [SerializeField,Header("===メッセージ文字送り(文字/秒)")]
    int messageAnimationTime = 15;
    /// <summary>
    /// Divided by magnification before it is passed to characters. With the defaults, 0.5 s becomes
    /// 0.02 s while skipping at 25×.
    /// </summary>
    [SerializeField,Header("===キャラクター登場・退場(秒)")]
    float charaAnimationTime = 0.5f;
    /// <summary>
    /// Duration of each of the two background tweens, divided by magnification: 2 s normally, 0.08
    /// s while skipping.
    /// </summary>
    [SerializeField,Header("===背景クロスフェード(秒)")]
    float bgAnimationTime = 2.0f;
    /// <summary>
    /// Duration of the item and cut-in scale tweens, divided by magnification in the same way.
    /// </summary>
    [SerializeField,Header("===ポップアップ(アイテム、カットイン)(秒)")]
    float popupAnimationTime = 2.5f;
    /// <summary>
    /// Passed to the wait command after a message or monologue finishes. The wait is dropped
    /// entirely while isSkip is set.
    /// </summary>
    [SerializeField, Header("===メッセージ・モノローグの表示し終わったあとに待つ時間(秒)")]
    float messageBallonWait = 1.25f;
    /// <summary>
    /// Passed to the wait command after an item balloon or a cut-in balloon finishes.
    /// </summary>
    [SerializeField, Header("===カットイン吹き出し・アイテム吹き出しの表示し終わったあとに待つ時間(秒)")]
    float itemBallonWait = 2.5f;

    // スキップ時の速度アップ
    [SerializeField,Header("===スキップ時の速度倍率")]
    float skipSpeedMagnification = 25;
    /// <summary>
    /// Equals 1 normally and skipSpeedMagnification while skipping. Durations are divided by it and
    /// characters-per-second are multiplied by it, so the default 15 cps becomes 375.
    /// </summary>
    private float magnification = 1.0f;

    // 吹き出しを動かす力
    [SerializeField, Header("===吹き出しを動かす力")]
    float balloonSpringPower = 20;
    /// <summary>
    /// OnClickedSkipButton copies this into nowBalloonSpringPower while skip is on, so new balloons
    /// snap into place faster.
    /// </summary>
    [SerializeField, Header("===スキップ時の吹き出しを動かす力")]
    float balloonSkipSpringPower = 250;
    /// <summary>
    /// Strength used by every SpringPanel.Begin call. Start sets it to balloonSpringPower, and the
    /// skip button switches it between the two settings.
    /// </summary>
    private float nowBalloonSpringPower;

    // 次に表示する吹き出しの表示位置
    private float nextBalloonPositionY;

    // メッセージ・モノローグのデフォルトフォントサイズ
    [SerializeField, Header("===メッセージ・モノローグのデフォルトフォントサイズ(Pt)")]
    int messageFontSize = 30;
    // メッセージ・モノローグのユーザー名置換する正規表現パターン
    [SerializeField, Header("===メッセージ・モノローグのユーザー名置換する正規表現パターン")]
    string userNamePattern = "\"[@＠].*\"";        // ["@or＠][none or 0文字以上]["]

    // キャラクター表示用のPrefab
    [SerializeField, Header("---キャラクター表示用Prefab")]
    GameObject storyCharacter;

    // スキップフラグ
    bool isSkip = false;

    // スキップ可能かどうか
    bool tapSkipInvalid = false;

    // 過去ストーリーから起動したか
    bool fromArchive = false;

    // イベントから起動したか
    bool fromEvent = false;

    // キャラクター情報の更新待ちか
    bool isCommondWait = false;

    // ダイアログscrollView
    [SerializeField, Header("---メッセージ表示用UIScrollView")]
    UIScrollView scrollMessageParent;

    // メッセージ吹き出しprefab
    [SerializeField, Header("---メッセージ表示用Prefab")]
    MessageBalloon messageBalloon;

    // 揺れ用tweenPosition
    [SerializeField, Header("---画面揺れ用TweenPosition")]
    TweenPosition tweenShake;

    // フェード用tweenColor
    [SerializeField, Header("---フェード用TweenColor")]
    TweenColor tweenFade;

    // フラッシュ用
    [SerializeField, Header("---フラッシュ用TweenColor")]
    TweenColor tweenFlash;

    // 背景１
    [SerializeField, Header("---背景１用UITexture")]
    UITexture textureBG1;

    // 背景１tween
    [SerializeField, Header("---背景１用TweenAlpha")]
    TweenAlpha tweenBG1;

    // 背景２
    [SerializeField, Header("---背景２用UITexture")]
    UITexture textureBG2;

    // 背景２tween
    [SerializeField,Header("---背景２用TweenAlpha")]
    TweenAlpha tweenBG2;

    // 背景を一回操作したか
    bool isDisplayed = false;

    // アイテム
    [SerializeField, Header("---アイテムポップアップ表示用UISprite")]
    UISprite spriteItem;
    /// <summary>
    /// Its duration is overwritten by each item command and by setAnimationTime, so the inspector
    /// value is replaced.
    /// </summary>
    [SerializeField,Header("---アイテムポップアップ表示用TweenScale")]
    TweenScale tweenItem;

    // アイテム吹き出し
    [SerializeField, Header("---アイテム吹き出し用Prefab")]
    ItemBalloon itemBalloon;

    // カットイン
    [SerializeField, Header("---カットインポップアップ表示用UISprite")]
    UISprite spriteCutin;
    [SerializeField, Header("---カットインポップアップ表示用TweenScale")]
    TweenScale tweenCutin;

    // カットイン吹き出し
    [SerializeField, Header("---カットイン吹き出し用Prefab")]
    CutinBalloon cutinBalloon;

    // スキップボタン。スキップ中はdisabledColorを表示色にする
    [SerializeField, Header("---スキップボタン")]
    UIButton skipButton;

    // スキップボタン上のテキスト透明度変化
    [SerializeField, Header("---スキップボタン文字点滅用TweenColor")]
    TweenColor tweenSkipButtonText;

    // スキップボタン横のアイコン
    [SerializeField, Header("---スキップボタン文字横のアイコン用UISprite")]
    UISprite spriteSkipButtonIcon;

    // モノローグ
    [SerializeField, Header("---モノローグ吹き出し用Prefab")]
    MonologueBalloon monologueBalloon;

    /// <summary>
    /// Instantiated into the scroll view by the button command.
    /// </summary>
    [SerializeField, Header("---遷移ボタン用Prefab")]
    StoryButton storyButton;

    // 背景になる黒テキスト
    [SerializeField, Header("---黒背景テキスト用Prefab")]
    GameObject fadeTextObj;
    // そのオブジェクトを入れるUIPanelのObject
    StoryFade fadetext;

    // スクロールブロック
    [SerializeField, Header("---スクロール防止用GameObject")]
    GameObject scrollBlock;

    // もっとも手前の真っ黒のパネル。
    [SerializeField, Header("---もっとも手前の真っ黒のパネル。")]
    UISprite startUpFadePanel;

    /// <summary>
    /// One element per command, in execution order. Index 0 is the coroutine method name that
    /// WaitCoroutine passes to StartCoroutine as a string, and the remaining elements are that
    /// command's parameters, read by position.
    /// </summary>
    [HideInInspector]
    public List<object[]> StoryData = new List<object[]>();

    // 今のDataカウント
    int dataCount = 0;

    // 待ち状態かどうか
    bool isWait = false;

    // 実行中のコルーチンリスト
    List<Coroutine> activeCoroutineList = new List<Coroutine>();

    // 今表示している吹き出し
    MessageBalloon nowMessageBalloon;
    // 今表示しているモノローグ
    MonologueBalloon nowMonologueBalloon;
    // 今表示しているアイテム
    ItemBalloon nowItemBalloon;

    // ボイス再生中IDリスト
    private List<uint> voiceIDList = new List<uint>();

    // SE再生中のIDとループフラグを持つ
    private Dictionary<uint,bool> seDic = new Dictionary<uint,bool>();

    // ストーリーが終了したか
    bool storyFinished = false;

    /// <summary>
    /// Kept as a field rather than a local so that setAnimationTime can shorten a wait that is
    /// already counting when skip is switched on.
    /// </summary>
    private float waitSeconds = 0; // 待ち時間スキップ用

    /// <summary>
    /// Character slot last set by message. Monologue, button and TapSkip read it to pick the
    /// character that talks or returns to idle. chara, charaexit and voice declare their own local
    /// standPos, which hides this field.
    /// </summary>
    private int standPos; // charaのIndex番号
    /// <summary>
    /// Non-empty while a message or monologue carries a voice. TapSkip and the end of those
    /// commands use it to decide whether to return the speaker to idle, and then clear it.
    /// </summary>
    private string voiceid = string.Empty;

    /// <summary>
    /// The fade command compares param[1] with In; any other value runs the fade-out branch.
    /// </summary>
    private enum eFadeType
    {
        /// <summary>
        /// In means the overlay goes from opaque to transparent.
        /// </summary>
        In = 1,
        Out = 2,
    }

    /// <summary>
    /// The values double as indices into charaPosList and charaList. chara casts its slot number
    /// straight to this enum.
    /// </summary>
    public enum ePosition
    {
        Left = 1,
        Right = 2,
        Center = 3,
    }

    /// <summary>
    /// chara casts param[5] straight to this enum and passes it to StoryCharacter.Init.
    /// </summary>
    public enum eWayType
    {
        Left = 1,
        Right = 2,
        Fade = 3,
    }

    /// <summary>
    /// Static, so it outlives this component and is shared by every Story instance. Update invokes
    /// it once the story has ended.
    /// </summary>
    private static Action callback = null;

    /// <summary>
    /// Calling with no argument clears the stored callback.
    /// </summary>
    static public void SetCallback(Action cb = null)
    {
        callback = cb;
    }

    /// <summary>
    /// Stops every sound effect still tracked in seDic, looping ones included, so none keeps
    /// playing after this object is gone.
    /// </summary>
    void OnDestroy()
    {
        // ループ再生のSEを止める
        foreach(var seID in seDic.Keys)
        {
            SoundManager.StopSEDirect(seID);
        }

        // Releases whatever GuardiansStoryUtil loaded for backgrounds, items and cut-ins.
        GuardiansStoryUtil.Unload();
    }

    /// <summary>
    /// Runs as a coroutine, so Update can run while the story data loads. isWait stays true until
    /// loading ends.
    /// </summary>
    IEnumerator Start()
    {
        // Keeps the screen awake during playback. Update restores the system setting when the
        // story ends.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Turns the screen black immediately with a zero-length fade, hiding the scene while it
        // loads.
        Fade.Out(0, Color.black);

        // The launch mode is read once here. The button command uses it to override the button
        // type.
        fromArchive = Global.archive;
        fromEvent = (Global.eventUrl != null);

        SoundManager.StopBGM(false);

        // Blocks Update's dispatch branch until StoryData and the character positions are ready.
        isWait = true;

        // ストーリーデータを読み込み
        var name = "story_" + Global.storyId;
        // The resource name is "story_" plus the story id; for example, id 12 loads "story_12".
        // The callback unwraps "result" and then "command_list".
        yield return StartCoroutine(ResourcesLoad.LoadStoryData(name, delegate(object obj)
        {
            var dataBase = new DataBase(obj);
            var result = dataBase.getValue<object>("result");
            dataBase = new DataBase(result);
            var commandList = dataBase.CreateList<story_data>("command_list");

            foreach (var cmd in commandList)
            {
                // Only each command's args array is kept, so StoryData order is the order in which
                // commands run.
                StoryData.Add(cmd.args);
            }
        }));

        // アセットストーリーの音リストを読み込み
        SoundManager.UninstallStoryVoice();
        // Swaps in the voice set for this story, after uninstalling any set already loaded.
        SoundManager.InstallStoryVoice(string.Format("GuardiansVoice{0}", GuardiansUtil.GetStoryVoiceId(Global.storyId)));

        // Index 0 is a placeholder, so slot numbers 1 to 3 index the list directly.
        charaPosList.Add(Vector2.zero);
        charaPosList.Add(leftCharacterPosition);
        charaPosList.Add(rightCharacterPosition);
        charaPosList.Add(centerCharacterPosition);

        // Starts at normal speed. OnClickedSkipButton later toggles this value.
        nowBalloonSpringPower = balloonSpringPower;

        isWait = false;

        // Holds black for 0.25 s after loading, then removes the startup panel and fades the scene
        // in.
        yield return new WaitForSeconds(0.25f);

        Destroy(startUpFadePanel);
        Fade.In(0.25f, Color.black);
    }

    /// <summary>
    /// Drives the command loop each frame, either releases a wait when skip is on or fires the end
    /// callback, and only one of the first two branches runs per frame.
    /// </summary>
    void Update()
    {
        // WaitCoroutine（待ち時間以外）が実行中（まだ再生中）だったらダイアログをスキップしようとしない
        if (!isWait && dataCount < StoryData.Count)
        {
            // ダイアログボックスが移動し終わるまで実行されないが、キャラクターの動作は実行されるので、移動中にキャラクター変更が行えるように。
            // （移動中なのに、フッキングしてしまう。）

            // springPanel強すぎる問題を解決するために、
            // もう移動しない段階まで、移動しきってから、次の描画を行う。
            if (scrollMessageParent.panel.clipOffset.y == nextBalloonPositionY + scrollMessageParent.panel.clipSoftness.y )
            {
                // Returns false while a tracked command is still running. dataCount advances only
                // when a command has actually been started.
                if (StartCoroutineWait(StoryData[dataCount][0].ToString()))
                {
                    dataCount++;
                    if (dataCount >= StoryData.Count)
                    {
                        // Marks the end so TapSkip ignores further taps. Looping effects are
                        // stopped here because no later command will stop them.
                        storyFinished = true;

                        // ループ再生中のSEを全て止める
                        foreach (var seID in seDic.Keys)
                        {
                            SoundManager.StopSEDirect(seID);
                        }
                    }
                }
            }
        }
        // wait中の場合に、スキップボタンが押されたら待ちを解除
        else if (isWait && isSkip && !storyFinished)
        {
            // The skip button was pressed during a wait, so isWait is cleared to let the following
            // command dispatch. The wait coroutine is still tracked, so StartCoroutineWait keeps
            // refusing until it ends.
            isWait = false;
        }

        // ストーリー再生が終わっていて
        // まだ動いているダイアログがあったら待つ
        if (!isWait && storyFinished && activeCoroutineList.Count == 0)
        {
            // Runs only after the last command has been dispatched and every tracked coroutine has
            // finished.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            // 終了後のコールバック
            if (callback != null)
            {
                callback();

                // Setting isWait after the callback stops this block from running again on later
                // frames. Without a callback, the block repeats every frame.
                isWait = true;
            }
        }
    }

    /// <summary>
    /// 画面タップ時スキップ
    /// </summary>
    public void TapSkip()
    {
        // Entry point for screen taps; it is also passed to each balloon's Init. An empty story
        // ignores taps.
        if (StoryData.Count == 0) return;

        // tapSkipInvalid is set by WaitCoroutine whenever a command starts. Each command clears it
        // at its own point, so taps are refused until then.
        if (storyFinished || tapSkipInvalid) return;

        // キャラクター情報の更新中はタップスルー。
        if (isCommondWait == true) return;


        // 吹き出しの位置をリセット
        scrollMessageParent.ResetPosition();

        // 今までの処理を停止
        foreach (var coroutine in activeCoroutineList)
        {
            // Stops every tracked command and replaces the list. StartCoroutineWait below
            // therefore finds no active command.
            if (coroutine == null) continue;
            StopCoroutine(coroutine);
        }
        activeCoroutineList = new List<Coroutine>();

        // 吹き出しがあったら最後までスキップ
        if (nowMessageBalloon != null)
        {
            // A tap on a running message only hurries its text (15 × 25 = 375 cps at the defaults)
            // and returns with isWait set. Because nowMessageBalloon is now null, the next tap
            // goes past this branch and starts the following command.
            nowMessageBalloon.SetCPS((int)((float)messageAnimationTime * skipSpeedMagnification));
            nowMessageBalloon = null;
            isWait = true;
            return;
        }

        // voice全部止めるメソッドが無いので、念のため改めて全部止める。
        foreach (var item in voiceIDList)
        {
            // Each playing voice is stopped by its recorded id, and the list is then replaced.
            SoundManager.StopVoice(item);
        }
        voiceIDList = new List<uint>();


        // Ids are collected first and removed in a second loop, because a Dictionary cannot be
        // modified while its Keys are being enumerated.
        List<uint> removeIDList = new List<uint>();

        // ループSE以外止める。ループSEは停止コマンドが来るまで再生を続ける
        foreach (var item in seDic.Keys)
        {
            // ループ再生しているSE以外停止
            if (seDic[item] == false)
            {
                SoundManager.StopSEDirect(item);

                removeIDList.Add(item);
            }
        }

        // 消すIDをDicから削除
        foreach (var item in removeIDList)
        {
            seDic.Remove(item);
        }

        if (nowMonologueBalloon != null)
        {
            // Unlike a message, a monologue or item balloon is only sped up, and the tap goes on
            // to start the next command.
            nowMonologueBalloon.SetCPS((int)((float)messageAnimationTime * skipSpeedMagnification));
        }
        if (nowItemBalloon != null)
        {
            nowItemBalloon.SetCPS((int)((float)messageAnimationTime * skipSpeedMagnification));
        }

        // talkしていた場合その処理をtalkを終了させて、idleに戻す
        if (!string.IsNullOrEmpty(voiceid) && standPos >= 0 && charaList[standPos] != null)
        {
            // Returns the speaking character to idle, since the stopped command will not reach its
            // own Idle call.
            charaList[standPos].Idle();
            voiceid = string.Empty;
        }

        // 次のコマンド実行させるの止まってるとスキップしなくなるので
        if (isWait)
        {
            // Clears any pending wait so the command started below is not held back by Update.
            isWait = false;
        }

        // 次のコマンドを実行
        StartCoroutineWait(StoryData[dataCount][0].ToString());
        dataCount++;

        // ストーリーデータのコマンドリストの終わりまでいったら
        if (dataCount >= StoryData.Count)
        {
            storyFinished = true;
        }
    }

    private bool StartCoroutineWait(string name)
    {
        // Allows only one tracked command at a time. Callers use the false result to avoid
        // advancing dataCount.
        if (activeCoroutineList.Count > 0) return false;

        // WaitCoroutine runs up to its first yield inside this call, so it reads
        // StoryData[dataCount] before the caller increments dataCount.
        StartCoroutine(WaitCoroutine(name));

        return true;
    }
    // コマンドでは無いが、コマンド終了のチェックを行う単体コールーチンを用意
    private IEnumerator WaitCoroutine(string name)
    {
        // 実行するコマンドのCoroutineを保持
        Coroutine nowAction = StartCoroutine(name, StoryData[dataCount]);
        // The string overload of StartCoroutine finds the private method by name and passes the
        // whole args array as its single parameter. The returned Coroutine is tracked so TapSkip
        // can stop it.
        activeCoroutineList.Add(nowAction);

        // スキップを無効にする
        tapSkipInvalid = true;

        // Yielding a Coroutine resumes only when that command has finished.
        yield return nowAction;

        // 終了したコルーチンを削除
        activeCoroutineList.Remove(nowAction);
    }

    #region コマンドメソッド
    /// <summary>
    /// Parameters are [1] title, [2] story text, [3] front fade-in flag and [4] fade-out flag. Each
    /// flag takes effect only when it equals 1.
    /// </summary>
    private IEnumerator title(object[] param)
    {
        tapSkipInvalid = true;

        string title = Convert.ToString(param[1]);
        string story = Convert.ToString(param[2]);
        byte isFrontFadeIn = Convert.ToByte(param[3]);
        byte isFadeOut = Convert.ToByte(param[4]);

        // The StoryFade object is created on the first title command and reused by later ones.
        if (fadetext == null)
        {
            GameObject textObj = (GameObject)Instantiate(fadeTextObj);
            Util.Attach(transform, textObj.transform);
            fadetext = textObj.GetComponent<StoryFade>();
        }

        fadetext.SetText(title, story);

        // These delays (0.5 s before the fade and 2.5 s on screen) are not divided by
        // magnification, so skipping does not shorten them.
        yield return new WaitForSeconds(0.5f);
        if (isFrontFadeIn == 1)
        {
            yield return fadetext.StartCoroutine(fadetext.FadeStart(StoryFade.FadeType.In, StoryFade.FadeObj.Front));
        }
        // タイトルを見せている時間
        yield return new WaitForSeconds(2.5f);
        if (isFadeOut == 1)
        {
            yield return fadetext.StartCoroutine(fadetext.FadeStart(StoryFade.FadeType.In, StoryFade.FadeObj.All));
            // tapSkipInvalid is cleared here, inside the fade-out branch only.
            tapSkipInvalid = false;
        }
    }

    /// <summary>
    /// Parameters are [1] text, [2] balloon id, [3] balloon position, [4] voice id, [5] speaker
    /// slot and [6] font size.
    /// </summary>
    private IEnumerator message(object[] param)
    {
        string text = Convert.ToString(param[1]);
        int id = Convert.ToInt32(param[2]);
        int pos = Convert.ToInt32(param[3]);

        voiceid = Convert.ToString(param[4]);

        standPos = Convert.ToInt32(param[5]);

        // An empty font-size entry falls back to messageFontSize (30 by default).
        int fontSize = !string.IsNullOrEmpty(param[6].ToString()) ? Convert.ToInt32(param[6]) : messageFontSize;
        bool finished = false;

        bool voicefinished = false;
        // The number of '\n' characters is passed to the balloon's Init.
        int countLine = CharCount(text, '\n');

        // スクロール可能、かつスクロール中、に初期スクロールされる事故を回避する為
        scrollBlock.SetActive(true);
        scrollMessageParent.ResetPosition();

        GameObject balloonObject = NGUITools.AddChild(scrollMessageParent.gameObject, messageBalloon.gameObject);
        // The balloon is centred in its slot. With the defaults, the first message sits at y = 0 +
        // 150 / 2 = 75, and the next slot starts at 150.
        balloonObject.transform.localPosition = new Vector3(0.0f, nextBalloonPositionY + messageBalloonHeight / 2f, 0);
        nextBalloonPositionY += messageBalloonHeight;
        MessageBalloon mb = balloonObject.GetComponent<MessageBalloon>();
        balloonObject.GetComponent<UIWidget>().height = (int)messageBalloonHeight;
        Vector3 offset = new Vector3(0, messageBalloonHeight, 0);
        // Scrolls the panel up by one balloon height. Update waits for this movement to end before
        // running the next command.
        SpringPanel sp = SpringPanel.Begin(scrollMessageParent.gameObject, scrollMessageParent.transform.localPosition - offset, nowBalloonSpringPower);
        sp.onFinished = delegate()
        {
            // スクロールが可能ならスクロールブロックを解除。不可能ならスクロールブロックを貼り続ける
            if (scrollMessageParent.shouldMoveVertically == true)
            {
                scrollBlock.SetActive(false);
            }

            // Taps become possible only once the balloon has finished sliding in.
            tapSkipInvalid = false;
        };
        // ユーザ名を置換
        Regex rgx = new Regex(userNamePattern);
        // With the default pattern, a double-quoted token that begins with @ or ＠, quotes
        // included, is replaced by the user name; for example, "@"さん becomes the name followed by
        // さん. The greedy .* runs to the last quote on the line.
        text = rgx.Replace(text, Global.user.name);

        // Stored so TapSkip and setAnimationTime can reach the balloon; the completion delegate
        // clears it again.
        nowMessageBalloon = mb;
        // Characters per second is messageAnimationTime × magnification: 15 normally, 375 while
        // skipping.
        mb.Init(text, id, pos, fontSize, (int)((float)messageAnimationTime * magnification), isSkip, countLine, new EventDelegate(delegate ()
        {
            // イベント終了
            finished = true;
            nowMessageBalloon = null;
        }), TapSkip);

        uint soundMvoiceId = 0;

        // voiceidの記述があり、スキップでなかった場合はボイスを再生
        if (!string.IsNullOrEmpty(voiceid) && isSkip == false)
        {
            // The voice's end callback also clears isWait.
            soundMvoiceId = SoundManager.PlayVoice(voiceid, delegate ()
            {
                voicefinished = true;
                isWait = false;
            });
            voiceIDList.Add(soundMvoiceId);


            // Spineのロード状態を確認してからTalkの状態にする
            if (standPos >= 0 && charaList[standPos] != null)
            {
                while (!charaList[standPos].loadEndSpine) { break; }
                charaList[standPos].Talk();
            }

        }
        else
        {
            voicefinished = true;
        }

        // どちらも終わるまで待つ
        while (!finished || !voicefinished)
        {
            // If skip is switched on while the line is being voiced, the voice is cut so only the
            // text remains to finish.
            if (voicefinished == false && isSkip)
            {
                SoundManager.StopVoice(soundMvoiceId);
                voicefinished = true;
            }

            yield return null;
        }

        // Drops this voice's id so TapSkip and the skip button do not try to stop it again.
        if (voiceIDList.Contains(soundMvoiceId))
        {
            voiceIDList.Remove(soundMvoiceId);
        }

        // talkしていた場合talk終了かつidleに戻す
        if (!string.IsNullOrEmpty(voiceid) && standPos >= 0 && charaList[standPos] != null)
        {
            charaList[standPos].Idle();
            voiceid = string.Empty;
        }

        // 終了後、アニメーションが終わるまで次のコマンドを動かさない。
        isWait = false;
        yield return StartCoroutine("wait", new object[2] { 0, messageBallonWait });
    }
    #endregion：メッセージ吹き出し終了

    private int CharCount(string str, char c)
    {

        // Counts occurrences by the change in length after removing them. For example, "a\nb\nc"
        // has length 5, becomes 3, and gives 2; an empty string gives 0.
        return str.Length - str.Replace(c.ToString(), string.Empty).Length;
    }

    #region コマンドメソッド：モノローグ吹き出し
    /// <summary>
    /// Parameters are [1] text, [2] font size and [3] voice id. There is no slot parameter, so
    /// talking uses the standPos field left by an earlier message.
    /// </summary>
    private IEnumerator monologue(object[] param)
    {
        string text = Convert.ToString(param[1]);
        int fontSize = !string.IsNullOrEmpty(param[2].ToString()) ? Convert.ToInt32(param[2]) : messageFontSize;

        voiceid = Convert.ToString(param[3]);

        bool finished = false;
        bool voicefinished = false;

        // ユーザ名を置換
        var rgx = new Regex(userNamePattern);
        text = rgx.Replace(text, Global.user.name);

        // スクロール可能、かつスクロール中、に初期スクロールされる事故を回避する為
        scrollBlock.SetActive(true);
        scrollMessageParent.ResetPosition();

        var obj = NGUITools.AddChild(scrollMessageParent.gameObject, monologueBalloon.gameObject);
        var mb = obj.GetComponent<MonologueBalloon>();
        mb.Init(text, fontSize, (int)((float)messageAnimationTime * magnification), new EventDelegate(delegate ()
        {
            finished = true;
        }), TapSkip);
        nowMonologueBalloon = mb;

        // The height is read after Init because the text decides the balloon size. Adding both
        // spaces turns a 100-unit balloon into a 130-unit slot.
        float height = mb.GetBalloonHeight() + monologueBalloonSpace * 2;
        obj.GetComponent<UIWidget>().height = (int)height;
        obj.transform.localPosition = new Vector3(0.0f, nextBalloonPositionY + height / 2, 0);
        nextBalloonPositionY += height;
        Vector3 offset = new Vector3(0, height, 0);
        // The slot layout and scrolling match message, but with the measured height instead of a
        // fixed one.
        SpringPanel sp = SpringPanel.Begin(scrollMessageParent.gameObject, scrollMessageParent.transform.localPosition - offset, nowBalloonSpringPower);
        sp.onFinished = delegate
        {
            // スクロールが可能ならスクロールブロックを解除。不可能ならスクロールブロックを貼り続ける
            if (scrollMessageParent.shouldMoveVertically == true)
            {
                scrollBlock.SetActive(false);
            }

            tapSkipInvalid = false;
        };

        uint soundMvoiceId = 0;

        // voiceidの記述があり、かつスキップ時じゃない場合はボイスを再生
        if (!string.IsNullOrEmpty(voiceid) && isSkip == false)
        {
            soundMvoiceId = SoundManager.PlayVoice(voiceid, delegate ()
            {
                voicefinished = true;
                isWait = false;
            });
            voiceIDList.Add(soundMvoiceId);

            // アニメーション：話す
            if (standPos >= 0 && charaList[standPos] != null)
            {
                charaList[standPos].Talk();
            }
        }
        else
        {
            voicefinished = true;
        }

        // どちらも終わるまで待つ
        while (!finished || !voicefinished)
        {
            if (voicefinished == false && isSkip)
            {
                SoundManager.StopVoice(soundMvoiceId);
                voicefinished = true;
            }

            yield return null;
        }

        if (voiceIDList.Contains(soundMvoiceId))
        {
            voiceIDList.Remove(soundMvoiceId);
        }

        // talkしていた場合talk終了かつidleに戻す
        if (!string.IsNullOrEmpty(voiceid) && standPos >= 0 && charaList[standPos] != null)
        {
            charaList[standPos].Idle();
            voiceid = string.Empty;
        }

        // 終了後、アニメーションが終わるまで次のコマンドを動かさない。
        yield return StartCoroutine("wait", new object[2] { 0, messageBallonWait });
    }
    #endregion：モノローグ吹き出し終了

    #region コマンドメソッド：キャラ生成
    /// <summary>
    /// Parameters are [1] character id, [2] animation base name, [3] loop, [4] slot 1–3 and [5]
    /// entrance way 1–3.
    /// </summary>
    private IEnumerator chara(object[] param)
    {
        int id = Convert.ToInt32(param[1]);
        string animBaseName = Convert.ToString(param[2]);
        int loop = Convert.ToInt32(param[3]);
        int standPos = Convert.ToInt32(param[4]);
        int wayType = Convert.ToInt32(param[5]);

        bool finished = false;

        // cloneでキャラクタを生成
        GameObject charaObject = (GameObject)Instantiate(storyCharacter);
        Vector3 lScale = charaObject.transform.localScale;
        // The character is parented under the shake tween's object so that shake moves it too.
        // Local scale is saved and restored because assigning transform.parent keeps the world
        // scale and changes the local one.
        charaObject.transform.parent = tweenShake.gameObject.transform;
        charaObject.transform.localScale = lScale;
        // 同位置処理
        if (charaList[standPos] != null)
        {
            // StartCoroutine runs charaexit up to its first yield right away, so it captures the
            // old character before the slot is overwritten below. This exit is not tracked in
            // activeCoroutineList.
            StartCoroutine("charaexit", new object[] { "charaexit", standPos });
        }

        // キャラ位置管理リストにパラメータを登録
        StoryCharacter sChara = charaObject.GetComponent<StoryCharacter>();
        charaList[standPos] = sChara;

        // 初期TextureはBG2。
        sChara.texture = textureBG2;

        // The slot number selects both the screen position from charaPosList and the ePosition
        // value. The entrance time is 0.5 s normally and 0.02 s while skipping at 25×.
        sChara.Init(charaPosList[standPos], characterOutScreenX, id, animBaseName, loop, (ePosition)Enum.ToObject(typeof(ePosition), standPos), (eWayType)Enum.ToObject(typeof(eWayType), wayType), charaAnimationTime / magnification, delegate ()
        {
            finished = true;
        });

        // Taps are allowed while the character is entering.
        tapSkipInvalid = false;

        while (!finished)
        {
            yield return null;
        }
    }
    #endregion：キャラ生成終了

    #region コマンドメソッド：キャラ退場
    /// <summary>
    /// Parameter [1] is the slot. The slot entry is not reset, but Unity's == reports a destroyed
    /// object as null, so later null checks treat the slot as empty.
    /// </summary>
    private IEnumerator charaexit(object[] param)
    {
        int standPos = Convert.ToInt32(param[1]);

        bool finished = false;

        if (charaList[standPos] != null)
        {
            GameObject charaObject = charaList[standPos].gameObject;
            charaList[standPos].Exit(delegate ()
            {
                DestroyImmediate(charaObject);
                finished = true;
            });
        }

        tapSkipInvalid = false;

        while (!finished)
        {
            yield return null;
        }
    }
    #endregion：キャラ退場終了

    #region コマンドメソッド：キャラの表情切り替え
    /// <summary>
    /// Parameters are [1] animation base name, [2] loop and [3] slot. The slot is used without a
    /// null check, so a character must be standing there.
    /// </summary>
    private IEnumerator charaemotion(object[] param)
    {
        string animBaseName = Convert.ToString(param[1]);
        int loop = Convert.ToInt32(param[2]);
        int standPos = Convert.ToInt32(param[3]);
        
        bool finished = false;

        finished = true;
        charaList[standPos].Emotion(animBaseName, loop, delegate ()
        {
            finished = true;
        });

        tapSkipInvalid = false;

        while (!finished)
        {
            if (isSkip)
            {
                finished = true;
            }

            yield return null;
        }
    }
    #endregion：キャラの表情切り替え终

    #region コマンドメソッド：背景
    /// <summary>
    /// Parameter [1] is the background id. The first call sets both textures with no crossfade.
    /// Later calls move the current image to BG1, put the new one in BG2 and restart both tweens.
    /// </summary>
    private IEnumerator bg(object[] param)
    {
        int id = Convert.ToInt32(param[1]);

        bool finished = false;
        Texture2D texture = null;

        // The texture arrives through a callback, possibly frames later, so the loop below waits
        // for finished.
        GuardiansStoryUtil.GetBG((uint)id, delegate (Texture2D tex)
        {
            texture = tex;
            if (!isDisplayed)
            {
                // 1回目
                textureBG1.mainTexture = texture;
                textureBG2.mainTexture = texture;
                isDisplayed = true;

                finished = true;
            }
            else
            {
                // 2回目以降
                textureBG1.mainTexture = textureBG2.mainTexture;
                textureBG2.mainTexture = texture;

                tweenBG1.duration = bgAnimationTime / magnification;
                tweenBG1.ResetToBeginning();
                tweenBG1.PlayForward();
                tweenBG2.duration = bgAnimationTime / magnification;
                // EventDelegate.Set replaces earlier handlers, so a previous background's
                // completion delegate cannot fire for this one.
                EventDelegate.Set(tweenBG2.onFinished, new EventDelegate.Callback(delegate ()
                {
                    finished = true;
                }));
                tweenBG2.ResetToBeginning();
                tweenBG2.PlayForward();
            }
        });

        while (!finished)
        {
            yield return null;
        }

        // Taps are refused until the new background is in place.
        tapSkipInvalid = false;
    }
    #endregion：背景終了

    #region コマンドメソッド：アイテムポップアップ
    /// <summary>
    /// Parameter [1] is the item id. The atlas and sprite name come from GuardiansStoryUtil, and
    /// the pop-up ends when the scale tween finishes.
    /// </summary>
    private IEnumerator item(object[] param)
    {
        int id = Convert.ToInt32(param[1]);

        bool finished = false;

        GuardiansStoryUtil.GetItemIconAtlas((uint)id, delegate (UIAtlas atlas)
        {
            spriteItem.atlas = atlas;
            spriteItem.spriteName = GuardiansStoryUtil.GetItemIconName((uint)id);

            tweenItem.duration = popupAnimationTime / magnification;
            // Set replaces the previous item command's handler.
            EventDelegate.Set(tweenItem.onFinished, new EventDelegate.Callback(delegate ()
            {
                finished = true;
            }));
            tweenItem.ResetToBeginning();
            tweenItem.PlayForward();
        });

        tapSkipInvalid = false;

        while (!finished)
        {
            yield return null;
        }
    }
    #endregion：アイテムポップアップ終了

    #region コマンドメソッド：アイテム吹き出し
    /// <summary>
    /// Parameters are [1] text, [2] item id and [3] font size. Unlike message and monologue, no
    /// user-name replacement is applied.
    /// </summary>
    private IEnumerator itemballoon(object[] param)
    {
        string text = Convert.ToString(param[1]);
        int id = Convert.ToInt32(param[2]);
        int fontSize = !string.IsNullOrEmpty(param[3].ToString()) ? Convert.ToInt32(param[3]) : messageFontSize;

        bool finished = false;

        // スクロール可能、かつスクロール中、に初期スクロールされる事故を回避する為
        scrollBlock.SetActive(true);
        scrollMessageParent.ResetPosition();

        GameObject balloonObject = NGUITools.AddChild(scrollMessageParent.gameObject, itemBalloon.gameObject);
        balloonObject.transform.localPosition = new Vector3(0.0f, nextBalloonPositionY + itemBalloonHeight / 2f, 0);
        nextBalloonPositionY += itemBalloonHeight;
        ItemBalloon ib = balloonObject.GetComponent<ItemBalloon>();
        nowItemBalloon = ib;
        balloonObject.GetComponent<UIWidget>().height = (int)itemBalloonHeight;
        Vector3 offset = new Vector3(0, itemBalloonHeight, 0);
        SpringPanel sp = SpringPanel.Begin(scrollMessageParent.gameObject, scrollMessageParent.transform.localPosition - offset, nowBalloonSpringPower);
        sp.onFinished = delegate
        {
            // スクロールが可能ならスクロールブロックを解除。不可能ならスクロールブロックを貼り続ける
            if (scrollMessageParent.shouldMoveVertically == true)
            {
                scrollBlock.SetActive(false);
            }

            tapSkipInvalid = false;
        };

        ib.Init(text, id, fontSize, new EventDelegate(delegate ()
        {
            finished = true;
        }), TapSkip);

        // Waits for the balloon's completion delegate, then pauses itemBallonWait (2.5 s by
        // default).
        while (!finished)
        {
            yield return null;
        }

        yield return StartCoroutine("wait", new object[2] { 0, itemBallonWait });
    }
    #endregion：アイテム吹き出し終了

    #region コマンドメソッド：カットインポップアップ
    /// <summary>
    /// Parameter [1] is the cut-in id, shown the same way as item with its own sprite and tween.
    /// </summary>
    private IEnumerator cutin(object[] param)
    {
        int id = Convert.ToInt32(param[1]);

        bool finished = false;

        GuardiansStoryUtil.GetCutInAtlas((uint)id, delegate (UIAtlas atlas)
        {
            spriteCutin.atlas = atlas;
            spriteCutin.spriteName = GuardiansStoryUtil.GetCutInName((uint)id);

            tweenCutin.duration = popupAnimationTime / magnification;
            EventDelegate.Set(tweenCutin.onFinished, new EventDelegate.Callback(delegate ()
            {
                finished = true;
            }));
            tweenCutin.ResetToBeginning();
            tweenCutin.PlayForward();
        });

        tapSkipInvalid = false;

        while (!finished)
        {
            yield return null;
        }
    }
    #endregion：カットインポップアップ終了

    #region コマンドメソッド：カットイン吹き出し
    /// <summary>
    /// Parameter [1] is the cut-in id. It uses the fixed 290-unit slot, with the same scrolling and
    /// tap handling as the item balloon.
    /// </summary>
    private IEnumerator cutinballoon(object[] param)
    {
        int id = Convert.ToInt32(param[1]);

        bool finished = false;

        // スクロール可能、かつスクロール中、に初期スクロールされる事故を回避する為
        scrollBlock.SetActive(true);
        scrollMessageParent.ResetPosition();

        GameObject balloonObject = NGUITools.AddChild(scrollMessageParent.gameObject, cutinBalloon.gameObject);
        balloonObject.transform.localPosition = new Vector3(0.0f, nextBalloonPositionY + cutinBalloonHeight / 2f, 0);
        nextBalloonPositionY += cutinBalloonHeight;
        CutinBalloon cb = balloonObject.GetComponent<CutinBalloon>();
        balloonObject.GetComponent<UIWidget>().height = (int)cutinBalloonHeight;
        Vector3 offset = new Vector3(0, cutinBalloonHeight, 0);
        SpringPanel sp = SpringPanel.Begin(scrollMessageParent.gameObject, scrollMessageParent.transform.localPosition - offset, nowBalloonSpringPower);
        sp.onFinished = delegate
        {
            // スクロールが可能ならスクロールブロックを解除。不可能ならスクロールブロックを貼り続ける
            if (scrollMessageParent.shouldMoveVertically == true)
            {
                scrollBlock.SetActive(false);
            }

            tapSkipInvalid = false;
        };

        cb.Init(id, new EventDelegate(delegate ()
        {
            finished = true;
        }), TapSkip);

        while (!finished)
        {
            yield return null;
        }

        yield return StartCoroutine("wait", new object[2] { 0, itemBallonWait });
    }
    #endregion：カットイン吹き出し終了

    #region コマンドメソッド：画面揺れ
    /// <summary>
    /// Parameters are [1] seconds and [2] power. For example, 1 s at power 30 shakes by 3 units on
    /// x and y, and the command lasts 1.5 s; while skipping, the shake lasts 0.04 s plus the 0.5 s
    /// tail.
    /// </summary>
    private IEnumerator shake(object[] param)
    {
        float second = Convert.ToSingle(param[1]);
        float power = Convert.ToSingle(param[2]);

        float time = 0;
        float EndTime = second / magnification;

        // 揺れの強さは0.1倍して適用
        iTween.ShakePosition(tweenShake.gameObject, new Vector3(power * 0.1f, power * 0.1f, 0), EndTime);

        // Keeps the command alive 0.5 s past the shake's end. Taps are re-enabled on every frame
        // of that period.
        while ((time += Time.deltaTime) < EndTime + 0.5f)
        {
            tapSkipInvalid = false;
            yield return null;
        }
    }
    #endregion：画面揺れ終了

    #region コマンドメソッド：フラッシュ
    /// <summary>
    /// Parameter [1] is a colour code. The overlay goes from opaque to transparent in 1 s /
    /// magnification.
    /// </summary>
    private IEnumerator flash(object[] param)
    {
        Color color = getRGB(param[1].ToString());

        bool finished = false;

        tweenFlash.from = new Color(color.r, color.g, color.b, 1f);
        tweenFlash.to = new Color(color.r, color.g, color.b, 0f);
        tweenFlash.duration = (float)1 / magnification;
        EventDelegate.Set(tweenFlash.onFinished, new EventDelegate.Callback(delegate ()
        {
            finished = true;
        }));
        tweenFlash.ResetToBeginning();
        tweenFlash.PlayForward();

        while (!finished)
        {
            tapSkipInvalid = false;
            yield return null;
        }
    }
    #endregion：フラッシュ終了

    #region コマンドメソッド：フェーダー
    /// <summary>
    /// Parameters are [1] fade type, [2] colour code and [3] seconds. Only the alpha differs
    /// between the two directions.
    /// </summary>
    private IEnumerator fade(object[] param)
    {
        int type = Convert.ToInt32(param[1]);
        Color color = getRGB(param[2].ToString());
        float time = Convert.ToSingle(param[3]);

        bool finished = false;

        if (type == (int)eFadeType.In)
        {
            tweenFade.from = new Color(color.r, color.g, color.b, 1f);
            tweenFade.to = new Color(color.r, color.g, color.b, 0f);
        }
        else
        {
            tweenFade.from = new Color(color.r, color.g, color.b, 0f);
            tweenFade.to = new Color(color.r, color.g, color.b, 1f);

        }
        tweenFade.duration = time / magnification;
        EventDelegate.Set(tweenFade.onFinished, new EventDelegate.Callback(delegate ()
        {
            finished = true;
        }));
        tweenFade.ResetToBeginning();
        tweenFade.PlayForward();

        while (!finished)
        {
            tapSkipInvalid = false;
            yield return null;
        }
    }

    /// <summary>
    /// Reads the colour from the start of the code string. Callers overwrite the alpha, so only the
    /// RGB part matters.
    /// </summary>
    private Color getRGB(string code)
    {
        Color color =  NGUIText.ParseColor(code, 0);
        return color;
    }
    #endregion：フェーダー終了

    #region コマンドメソッド：BGM
    /// <summary>
    /// Parameter [1] is the BGM id. The command completes on the next frame and does not wait for
    /// the crossfade.
    /// </summary>
    private IEnumerator bgm(object[] param)
    {
        int id = Convert.ToInt32(param[1]);

        SoundManager.PlayCrossBGM((uint)id, true, 3.0f, 0f);

        tapSkipInvalid = false;

        yield return null;
    }

    /// <summary>
    /// Parameter [1] is 0 or 1; any non-zero value requests a fading stop.
    /// </summary>
    private IEnumerator bgmstop(object[] param)
    {
        bool fade = Convert.ToBoolean(Convert.ToInt32(param[1]));
        SoundManager.StopBGM(fade);

        tapSkipInvalid = false;

        yield return null;
    }
    #endregion：BGM終了

    #region コマンドメソッド：SE
    /// <summary>
    /// Parameters are [1] sound id, [2] loop flag and [3] wait flag. Dictionary.Add throws if the
    /// returned id is already present.
    /// </summary>
    private IEnumerator se(object[] param)
    {
        // スキップの場合SE鳴らさない
        if (isSkip) yield break;

        int id = Convert.ToInt32(param[1]);
        bool loop = Convert.ToBoolean(Convert.ToInt32(param[2]));
        bool iswait = Convert.ToBoolean(Convert.ToInt32(param[3]));

        bool finished = false;

        uint seID = SoundManager.PlaySE((uint)id, delegate ()
        {
            finished = true;
        }, loop);

        // ループしているSEは止めるタイミングが必要になるためID、ループしているか情報を保持しておく
        seDic.Add(seID, loop);

        // ループしている場合それ以降の処理しない
        if (loop) yield break;
        // 待つ場合だけ下記処理を行う
        if (!iswait) yield break;

        // Only a waited effect re-enables taps here, while it plays.
        tapSkipInvalid = false;

        // 終了イベントが返ってくるまで待つ
        while (!finished)
        {
            yield return null;
        }

        // 終了したので削除
        if (seDic.ContainsKey(seID))
        {
            seDic.Remove(seID);
        }
    }

    /// <summary>
    /// Parameter [1] is an effect group id. Stopped entries are not removed from seDic.
    /// </summary>
    private IEnumerator sestop(object[] param)
    {
        int id = Convert.ToInt32(param[1]);
        SoundManager.StopSEGroup((uint)id);

        tapSkipInvalid = false;

        yield return null;
    }
    #endregion：SE終了

    #region コマンドメソッド：Voice
    /// <summary>
    /// Parameters are [1] voice id and [2] speaker slot. The character talks while the voice plays
    /// and returns to idle when it ends.
    /// </summary>
    private IEnumerator voice(object[] param)
    {
        // スキップの場合Voice鳴らさない
        if (isSkip) yield break;

        string id = Convert.ToString(param[1]);
        int standPos = Convert.ToInt32(param[2]);

        bool finished = false;

        uint voiceID = SoundManager.PlayVoice(id, delegate ()
        {
            finished = true;
        });
        voiceIDList.Add(voiceID);

        // アニメーション：話
        if (standPos >= 0 && charaList[standPos] != null)
        {
            charaList[standPos].Talk();
        }

        tapSkipInvalid = false;

        // 終了イベントが返ってくるまで待つ
        while (!finished)
        {
            yield return null;
        }
        if (voiceIDList.Contains(voiceID))
        {
            voiceIDList.Remove(voiceID);
        }

        // アニメーション：停止
        if (standPos >= 0 && charaList[standPos] != null)
        {
            charaList[standPos].Idle();
        }
    }
    #endregion：Voice終了

    #region コマンドメソッド：待ち時間
    /// <summary>
    /// Parameter [1] is the time in seconds. Internal callers pass {0, seconds} because index 0
    /// normally holds the command name.
    /// </summary>
    private IEnumerator wait(object[] param)
    {
        // スキップならウェイトしないのでreturn
        if (isSkip) yield break;

        waitSeconds = Convert.ToSingle(param[1]);

        bool finished = false;
        // For example, 1.25 s stays 1.25 s at normal speed. setAnimationTime divides it again if
        // skip is switched on mid-wait.
        waitSeconds /= magnification;

        // While this is set, Update does not dispatch. Pressing skip makes Update clear it early.
        isWait = true;

        float time = 0.0f;

        tapSkipInvalid = false;
        // The do-while checks elapsed time after each frame, so even a zero wait takes one frame.
        do
        {
            time += Time.deltaTime;
            if (time >= waitSeconds) finished = true;
            yield return null;
        } while (!finished);
        isWait = false;
    }
    #endregion：待ち終了

    #region コマンドメソッド：報酬ボタン
    /// <summary>
    /// Parameter [1] is the button type. Archive launches force 2 and event launches force 3; the
    /// event check runs second, so it wins when both apply.
    /// </summary>
    private IEnumerator button(object[] param)
    {
        int type = Convert.ToInt32(param[1]);

        // archive（過去ストーリー）起動時はtypeを2:閉じるにする
        if (fromArchive)
        {
            type = 2;
        }

        // fromEventの場合はtypeを3:eventに戻るにする
        if (fromEvent)
        {
            type = 3;
        }

        bool finished = false;

        // The button gets a slot in the scroll view like a balloon. Its spring callback does not
        // touch tapSkipInvalid; the loop below clears it instead.
        scrollBlock.SetActive(true);
        scrollMessageParent.ResetPosition();

        GameObject balloonObject = NGUITools.AddChild(scrollMessageParent.gameObject, storyButton.gameObject);
        var height = buttonHeight;
        balloonObject.GetComponent<UIWidget>().height = (int)buttonHeight;
        balloonObject.transform.localPosition = new Vector3(0.0f, nextBalloonPositionY + height / 2f, 0);
        nextBalloonPositionY += height;
        StoryButton rb = balloonObject.GetComponent<StoryButton>();
        rb.Initialize(type, delegate ()
        {
            finished = true;
        });

        Vector3 offset = new Vector3(0, height, 0);
        SpringPanel sp = SpringPanel.Begin(scrollMessageParent.gameObject, scrollMessageParent.transform.localPosition - offset, nowBalloonSpringPower);
        sp.onFinished = delegate
        {
            // スクロールが可能ならスクロールブロックを解除。不可能ならスクロールブロックを貼り続ける
            if (scrollMessageParent.shouldMoveVertically == true)
            {
                scrollBlock.SetActive(false);
            }
        };


        // Returns the character in the standPos slot to idle before the button waits.
        if (standPos >= 0 && charaList[standPos] != null)
        {
            charaList[standPos].Idle();
        }

        while (!finished)
        {
            // Taps are re-enabled on every frame until the button's Initialize callback reports a
            // press.
            tapSkipInvalid = false;

            yield return null;
        }
    }
    #endregion：報酬ボタン終了


    #region スキップボタン有効/無効切り替え
    /// <summary>
    /// Toggles skip mode. Switching on speeds everything up and cuts voices and one-shot effects;
    /// switching off restores normal speed and the button look.
    /// </summary>
    public void OnClickedSkipButton()
    {
        if (!isSkip)
        {
            // Effect 5 sounds when skip turns on, and effect 7 when it turns off.
            SoundManager.PlaySE(5, false);

            isSkip = true;
            // While skipping, the button shows its disabled colour as its normal colour.
            skipButton.defaultColor = skipButton.disabledColor;
            magnification = skipSpeedMagnification;
            nowBalloonSpringPower = balloonSkipSpringPower;
            tweenSkipButtonText.enabled = true;
            spriteSkipButtonIcon.enabled = true;

            // voice全部止めるメソッドが無いので、念のため改めて全部止める。
            foreach (var item in voiceIDList)
            {
                SoundManager.StopVoice(item);
            }
            // The voice list is replaced after every playing voice is stopped.
            voiceIDList = new List<uint>();

            List<uint> removeIDList = new List<uint>();

            // ループSE以外止める。ループSEは停止コマンドが来るまで再生を続ける
            foreach (var item in seDic.Keys)
            {
                // ループ再生しているSE以外停止
                if (seDic[item] == false)
                {
                    SoundManager.StopSEDirect(item);

                    removeIDList.Add(item);
                }

            }
        }
        else
        {
            SoundManager.PlaySE(7, false);

            isSkip = false;
            skipButton.defaultColor = new Color32(255, 255, 255, 255);
            magnification = 1;
            nowBalloonSpringPower = balloonSpringPower;
            tweenSkipButtonText.ResetToBeginning();
            tweenSkipButtonText.enabled = false;
            spriteSkipButtonIcon.enabled = false;

        }
        // Applies the new magnification to characters, balloons, tweens and any wait already
        // running.
        setAnimationTime();
    }
    #endregion：SkipButton有効/無効切り替え終了

    /// <summary>
    /// Reapplies magnification to things already in progress: character animation time, message and
    /// monologue speed, the four tween durations and the current wait.
    /// </summary>
    private void setAnimationTime()
    {
        foreach (StoryCharacter storyChara in charaList)
        {
            if (storyChara != null)
            {
                // 0.5 s becomes 0.02 s at 25×, and goes back to 0.5 s when skip is off.
                storyChara.SetAnimationTime(charaAnimationTime / magnification);
            }
        }


        if (nowMessageBalloon != null)
        {
            nowMessageBalloon.SetCPS((int)((float)messageAnimationTime * magnification));
        }
        if (nowMonologueBalloon != null)
        {
            nowMonologueBalloon.SetCPS((int)((float)messageAnimationTime * magnification));
        }

        // The tween durations are divided again by the current magnification; each command also
        // sets its own duration when it runs.
        tweenBG1.duration = bgAnimationTime / magnification;
        tweenBG2.duration = bgAnimationTime / magnification;
        tweenItem.duration = popupAnimationTime / magnification;
        tweenCutin.duration = popupAnimationTime / magnification;

        // Switching skip on cuts a 1.25 s wait to 0.05 s. Switching it off divides by 1, so a
        // shortened wait stays short.
        waitSeconds /= magnification;
    }
}
