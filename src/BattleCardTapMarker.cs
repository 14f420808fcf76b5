/*
 * Moves the marker sprite down from its Awake position by up to 30 units: DownMark by val, and
 * UpMark by 1 − val.
 */
using UnityEngine;

public class BattleCardTapMarker : MonoBehaviour {

	public UISprite sprite;
	
	private float initPosY;
	private float moveValueY = -30f;
	
	void Awake(){
		initPosY = sprite.transform.localPosition.y;
	}
	
	public void UpMark(float val){
		val = 1f - val;
		MoveY (val);
	}
	
	public void DownMark(float val){		
		MoveY (val);
	}
	
	private void MoveY(float val){
		float posY = initPosY + moveValueY * val;
		sprite.transform.localPosition = new Vector3(sprite.transform.localPosition.x,posY,sprite.transform.localPosition.z);
	}
}
