/*
 * Plays a looping show-and-hide cycle over a set of icon GameObjects, spaced evenly in time. Start
 * converts the inspector settings and gives each icon a negative start time. Update then advances
 * every icon through move, which drives its position, wobble, rotation, scale and alpha from that
 * icon's own time. Once an icon's time passes display plus interval, reset restarts it with a new
 * random offset.
 */
using UnityEngine;
using System.Collections.Generic;

//バフデバフアイコンの表示制御スクリプト

public class DeBuffIconAnimation : MonoBehaviour
{
    //アイコン
    [SerializeField]
    [Header("アイコンのUISpriteが付いたGameObject(何個でもいい)")]
    private GameObject[] objects = new GameObject[3];
    //アイコンの1パターンの表示秒数
    [SerializeField]
    [Header("スプライトの表示秒数")]
    private float dispSecond = 3;
    //再生が終わってから次の再生までの秒数
    [SerializeField]
    [Header("スプライトの表示が終わってから次に表示するまでの秒数")]
    private float intervalSecond;
    //出現、消去時の秒数
    [SerializeField]
    [Header("出現フェードインにかける秒数")]
    private float startFadeSecond;
    [SerializeField]
    [Header("消去フェードアウトにかける秒数")]
    private float endFadeSecond;
    //単品画像のみフェードさせる
    [SerializeField]
    [Header("UISpriteAnimationが付いてないもの(1枚絵)だけフェードさせる")]
    private bool fadeOnlyStillImage;
    //拡大縮小
    [SerializeField]
    [Header("出現時の大きさの倍率")]
    private Vector2 startScale = new Vector2(1, 1);
    [SerializeField]
    [Header("消去時の大きさの倍率")]
    private Vector2 endScale = new Vector2(1, 1);
    [SerializeField]
    [Header("出現時の大きさ変化にかける秒数")]
    private float startScaleSecond;
    [SerializeField]
    [Header("消去時の大きさ変化にかける秒数")]
    private float endScaleSecond;
    //移動
    [Header("常に移動する場合の速度(1秒あたりの距離)")]
    [SerializeField]
    private Vector2 speed = new Vector2(0, 0);
    [Header("常に移動する場合の加速度(1秒あたりの加速具合)")]
    [SerializeField]
    private Vector2 accel = new Vector2(0, 0);
    [Header("常に回転する場合の回転速度(1秒あたりの角度。正の値で時計回り)")]
    [SerializeField]
    private float roll;
    [Header("常にサインカーブによる周期的な揺れの距離(距離))")]
    [SerializeField]
    private Vector2 amplitude = new Vector2(0, 0);
    [Header("常にサインカーブによる周期的な揺れの周期(1周期の秒数)")]
    [SerializeField]
    private Vector2 cycle = new Vector2(0, 0);
    [Header("出現位置のランダム性(距離)")]
    [SerializeField]
    private Vector2 random = new Vector2(0, 0);

    /// <summary>
    /// Vector3 copies of the inspector's Vector2 values, made once in Start; z is 1 for scale and 0
    /// for motion.
    /// </summary>
    private Vector3 startScale3D;
    private Vector3 endScale3D;
    private Vector3 speed3D;
    private Vector3 accel3D;

    /// <summary>
    /// Spacing between icon start times; for example, dispSecond 3, interval 0 and three objects
    /// gives 1 s, so the icons start at 0, -1 and -2.
    /// </summary>
    private float offsetSecond;

    private List<iconClass> iconList = new List<iconClass>();

    class iconClass
    {
        public GameObject gameObject;
        public UISprite sprite;
        public UISpriteAnimation spriteAnimation;
        public Vector3 basePoss; //元の位置情報
        public Quaternion baseRotate; //元の回転情報
        public Vector3 baseScale; //元の拡大率
        public Vector3 randomPos; //出現時のランダム位置
        /// <summary>
        /// Seconds into this icon's cycle; below zero the icon is still waiting for its first
        /// appearance.
        /// </summary>
        public float time; //アイコン別処理時間
        /// <summary>
        /// Starts each cycle as the inspector speed and grows by the acceleration every frame.
        /// </summary>
        public Vector3 speed; //アイコン別速度
        /// <summary>
        /// Makes the first non-negative frame call reset, so speed and random position are set
        /// before drawing.
        /// </summary>
        public bool isFirst;
    }

    void Start()
    {
        // Turns a period in seconds into radians per second for Mathf.Sin; for example, a cycle of
        // 2 gives π, one full wave every 2 seconds. Zero is left as zero and means no wobble on
        // that axis.
        if (cycle.x != 0) cycle.x = Mathf.PI * 2 / cycle.x;
        if (cycle.y != 0) cycle.y = Mathf.PI * 2 / cycle.y;
        offsetSecond = (dispSecond + intervalSecond) / objects.Length;

        startScale3D = new Vector3(startScale.x, startScale.y, 1);
        endScale3D = new Vector3(endScale.x, endScale.y, 1);

        speed3D = new Vector3(speed.x, speed.y, 0);
        accel3D = new Vector3(accel.x, accel.y, 0);

        for (int i = 0; i < objects.Length; i++)
        {
            iconClass iconData = new iconClass();

            iconData.time = -i * offsetSecond;

            iconData.isFirst = true; //一度目は必ず初期化処理を行う

            // Null slots are still listed so the timing stays evenly spaced; they only run their
            // clocks.
            if (objects[i] != null)
            {
                iconData.gameObject = objects[i];
                iconData.sprite = objects[i].GetComponent<UISprite>();
                iconData.spriteAnimation = objects[i].GetComponent<UISpriteAnimation>();
                // Icons begin invisible so none shows before its time reaches zero.
                iconData.sprite.alpha = 0;
                iconData.basePoss = objects[i].transform.localPosition;
                iconData.baseRotate = objects[i].transform.localRotation;
                iconData.baseScale = objects[i].transform.localScale;

                iconData.randomPos = new Vector3(UnityEngine.Random.Range(-random.x, random.x), UnityEngine.Random.Range(-random.y, random.y),0);
            }

            iconList.Add(iconData);
        }
    }

    void Update()
    {
        foreach (iconClass icon in iconList)
        {
            move(icon);
        }
    }

    /// <summary>
    /// Restarts the cycle at time 0 and resets speed. For real objects it also picks a new random
    /// offset and rewinds a non-looping sprite animation.
    /// </summary>
    void reset(iconClass icon)
    {
        icon.time = 0;
        icon.speed = speed3D;

        if (icon.gameObject == null) return;

        //出現時のランダム位置
        icon.randomPos = new Vector3(UnityEngine.Random.Range(-random.x, random.x), UnityEngine.Random.Range(-random.y, random.y), 0);

        //アニメーション付きで、loopしない場合に初期化
        if (icon.spriteAnimation != null && !icon.spriteAnimation.loop)
        {
            icon.spriteAnimation.ResetToBeginning();
        }
    }



    void move(iconClass icon) 
    {
        icon.time += Time.deltaTime;

        // Negative time is the stagger delay from Start.
        if (icon.time < 0)
        {
            //０秒を超えてないなら表示はしない
            return;
        }

        //一度目は必ず初期化処理を行う
        if (icon.isFirst)
        {
            reset(icon);
            icon.isFirst = false;
        }

        //時間きたら初期化
        if (icon.time > dispSecond + intervalSecond)
        {
            reset(icon);
        }

        if (icon.gameObject == null) return;


        //アイコン非表示開始
        if (icon.time > dispSecond)
        {
            icon.sprite.alpha = 0;
            return;
        }

        //表示制御
        icon.gameObject.transform.localPosition = icon.basePoss + icon.speed * icon.time + icon.randomPos;
        icon.speed += accel3D * Time.deltaTime;

        //正弦波による周期的な移動
        if (cycle.x != 0)
        {
            icon.gameObject.transform.localPosition += new Vector3(Mathf.Sin(icon.time * cycle.x) * amplitude.x, 0, 0);
        }
        if (cycle.y != 0)
        {
            icon.gameObject.transform.localPosition += new Vector3(0, Mathf.Sin(icon.time * cycle.y) * amplitude.y, 0);
        }

        //回転
        icon.gameObject.transform.localRotation = icon.baseRotate * Quaternion.AngleAxis(roll * icon.time, Vector3.back);

        //拡大縮小

        if (startScaleSecond > 0 && icon.time <= startScaleSecond)
        {
            float startScaleRatio = (icon.time / startScaleSecond);
            icon.gameObject.transform.localScale = Vector3.Scale(Vector3.one * startScaleRatio + startScale3D * (1 - startScaleRatio), icon.baseScale);
        }
        else if (endScaleSecond > 0 && icon.time >= dispSecond - endScaleSecond)
        {
            float endScaleRatio = (icon.time - (dispSecond - endScaleSecond)) / endScaleSecond;
            icon.gameObject.transform.localScale = Vector3.Scale(Vector3.one * (1 - endScaleRatio) + endScale3D * (endScaleRatio), icon.baseScale);
        }
        else
        {
            icon.gameObject.transform.localScale = icon.baseScale;
        }

        //単品画像のみフェード

        if (fadeOnlyStillImage && icon.spriteAnimation != null)
        {
            icon.sprite.alpha = 1;
            return;
        }

        //フェードイン、またはフェードアウト
        if (startFadeSecond > 0 && icon.time <= startFadeSecond)
        {
            float startAlphaRatio = (icon.time/ startFadeSecond);
            icon.sprite.alpha = startAlphaRatio;
        }
        else if (endFadeSecond > 0 && icon.time >= dispSecond - endFadeSecond)
        {
            float endAlphaRatio = (icon.time - (dispSecond - endFadeSecond)) / endFadeSecond;
            icon.sprite.alpha = 1 - endAlphaRatio;
        }
        else
        {
            icon.sprite.alpha = 1;
        }

    }
}
