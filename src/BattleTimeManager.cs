/*
 * Wraps UnityEngine.Time behind a singleton and adds a master time rate that scales only the delta
 * time handed out by GetDeltaTime. SetTimeScale changes Unity's global scale, but the master rate
 * affects only callers that ask for a scaled delta, and Awake resets it to 1.
 */
using UnityEngine;


public class BattleTimeManager
		:SingletonMonoBehaviour<BattleTimeManager>
{
	/// <summary>
	/// Multiplier applied by GetDeltaTime: 1 leaves delta time unchanged, and 0 makes the scaled
	/// delta zero.
	/// </summary>
	public float		masterTimeRate;			// マスターのタイムレート

	
	void Awake()
	{
		base.Awake();

		masterTimeRate	= 1.0f;
	}

	void Start()
	{
	}


	void Update()
	{
	}



	public int GetCaptureFramerate()
	{
		return Time.captureFramerate;
	}

	public void SetCaptureFramerate(int captureFramerate)
	{
		Time.captureFramerate = captureFramerate;
	}

	public float GetDeltaTime(bool masterAffect = true)
	{
		// With deltaTime 0.02 and a rate of 0.5 this returns 0.01; pass false to get the raw frame
		// time.
		if(masterAffect)	return Time.deltaTime * masterTimeRate;
		else				return Time.deltaTime;
	}

	public float GetFixedDeltaTime()
	{
		return Time.fixedDeltaTime;
	}

	public void SetFixedDeltaTime(float fixedDeltaTime)
	{
		Time.fixedDeltaTime = fixedDeltaTime;
	}

	public float GetFixedTime()
	{
		return Time.fixedTime;
	}

	public int GetFrameCount()
	{
		return Time.frameCount;
	}

	public float GetMaximumDeltaTime()
	{
		return Time.maximumDeltaTime;
	}

	public void SetMaximumDeltaTime(float maximumDeltaTime)
	{
		Time.maximumDeltaTime = maximumDeltaTime;
	}

	private float GetRealtimeSinceStartup()
	{
		return Time.realtimeSinceStartup;
	}

	public float GetSmoothDeltaTime()
	{
		return Time.smoothDeltaTime;
	}

	public float GetTime()
	{
		return Time.time;
	}

	public float GetTimeScale()
	{
		return Time.timeScale;
	}

	/// <summary>
	/// Time.deltaTime already includes this scale, so it multiplies with masterTimeRate in
	/// GetDeltaTime.
	/// </summary>
	public void SetTimeScale(float timeScale)
	{
		Time.timeScale = timeScale;
	}

	public float GetTimeSinceLevelLoad()
	{
		return Time.timeSinceLevelLoad;
	}

	/*
	 * マスターのタイムレートの設定
	 */
	public void SetMasterTimeRate(float timeRate)
	{
		masterTimeRate	= timeRate;
	}

	/*
	 * マスターのタイムレートの取得
	 */
	public float GetMasterTimeRate()
	{
		return masterTimeRate;
	}
}
