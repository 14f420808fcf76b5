/*
 * Plays the opening movie, or the tutorial movie during the registration step, and moves on when
 * the movie ends or, outside tutorials, after two taps. Next destroys the movie, fades to black,
 * turns the screen portrait and picks the next scene. That is the login scene after the first
 * tutorial, the title once the tutorial has ended, and otherwise the menu tutorial.
 */
using System.Collections;
using UnityEngine;

public class Opening : MonoBehaviour
{
    /// <summary>
    /// ムービーのサイズ
    /// </summary>
    [SerializeField]
    private Vector2 mSize;

    /// <summary>
    /// ムービー再生中に表示する回転ラベル
    /// </summary>
    [SerializeField]
    private GameObject mRotationLabel;

    /// <summary>
    /// 画面タップした回数
    /// </summary>
    private int clickCnt = 0;

    /// <summary>
    /// 再生するPrefab
    /// </summary>
    private MovieRotation movie;

    /// <summary>
    /// 入力操作用のチュートリアルか
    /// </summary>
    private bool isTutorial = false;

    private bool isFirstTutorial = false;

    private readonly string OpeningName = "GZ_op.usm";
    private readonly string TutorialName = "GZ_introduction_mov.usm";
    private int clickCntMax = 2;
    private void Start()
    {
		// -1 keeps the device awake during the movie; Next sets -2 to hand sleep back to the
		// system setting.
		Screen.sleepTimeout = -1; // スリープ防止

        SoundManager.StopBGM();

        var name = this.OpeningName;
        this.isFirstTutorial = Global.isFirstTutrialEnd;
        if (isFirstTutorial)
            this.clickCntMax = 20;
        if (TutorialManager.NowProgress() == TutorialManager.eDegreeOfProgress.Regist)
        {
            this.isTutorial = true;
            name = this.TutorialName;
            this.mRotationLabel.SetActive(false);
        }

        Fade.In(0.3f, Color.black);

        movie = MovieRotation.CreateMovie(name, this.transform.localPosition, mSize, () =>
        {
            StartCoroutine(Next());
        }, isTutorial: this.isTutorial);

    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Taps count only outside both tutorial modes. The skip fires on exactly the second
            // tap, so further taps can't start Next again.
            if (!(isTutorial || isFirstTutorial)){
                
                clickCnt++;
                if (clickCnt == this.clickCntMax)
                {
                    StartCoroutine(Next());
                }
            }
        }
    }

    private IEnumerator Next()
    {
        Screen.sleepTimeout = -2;
        // ムービーを削除
        if (movie != null)
        {
            Destroy(movie.gameObject);
        }
        Fade.Out(0, Color.black);
        
        while (Fade.isFade)
        {
            yield return null;
        }
        
        // Set after the fade so the rotation happens behind black.
        Screen.orientation = ScreenOrientation.Portrait;
        
        if (isFirstTutorial)
        {
            Fade.Out(0, Color.black);
            Global.isFirstTutrialEnd = true;
            SoundManager.PlayBGM(1);
            App.LoadLevel("Login");
        }
        else if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End))
        {
			App.LoadLevel ("Title");
        }
        else
        {
            SingletonMonoBehaviour<MenuTutorial>.Instance.Opening();
        }
    }
}
