/*
 * Pulses the attached UISprite's alpha continuously, driven by a timer that climbs to FLASH_TIME,
 * bounces back to 0 and repeats.
 */
using UnityEngine;

public class UtilFlashSprite : MonoBehaviour 
{
    private float FLASH_TIME = 0.5f;
    private float MAX_ALPHA = 1.0f;
    private float MIN_ALPHA = 0.5f;

    private UISprite sprite;
    private float alpha;
    private float pingPongTime;
    private bool updown;

	void Awake () 
    {
        this.sprite = this.GetComponent<UISprite>();
        this.alpha = this.MIN_ALPHA;
        this.pingPongTime = 0.0f;
        this.updown = true;	
	}
	
	void Update () 
    {
        this.FlashUpdate();
	}

    public void FlashUpdate()
    {
        if (this.updown)
        {
            this.pingPongTime += TimeManager.deltaTime;
            if (this.pingPongTime >= this.FLASH_TIME)
            {
                // Overshoot is reflected: at 0.45 s plus a 0.1 s step, the time becomes 0.5 − 0.05
                // = 0.45 and starts falling.
                this.pingPongTime = this.FLASH_TIME - (this.pingPongTime - this.FLASH_TIME);
                this.updown = false;
            }
        }
        else
        {
            this.pingPongTime -= TimeManager.deltaTime;
            if (this.pingPongTime < 0.0f)
            {
                this.pingPongTime = -this.pingPongTime;
                this.updown = true;
            }
        }

        // The time is used as the blend factor without dividing by FLASH_TIME, so with these
        // constants alpha runs from 0.5 to 0.5 + 0.5 × 0.5 = 0.75.
        this.alpha = this.MIN_ALPHA + ((this.MAX_ALPHA - this.MIN_ALPHA) * this.pingPongTime);

        this.sprite.alpha = alpha;
    }
}
