/*
 * Launcher drawn with OnGUI. The two top buttons pass sex code 1 and a five-entry weapon array to
 * the SendPlayerAndEnemyData singleton, then load the Battle scene. The bottom buttons load the
 * motion check and startup scenes.
 */
using UnityEngine;

public class Test : MonoBehaviour {
	void Start () {
	}
	
	void Update () {
	}
	
	void OnGUI() {
		// Sizes are screen fractions: this row starts at 1/18 of the height and is 2/18 tall.
		if( GUI.Button( new Rect( 0, Screen.height*1/18, Screen.width / 2, Screen.height*2/18 ), "Start" ) ) {
			SingletonMonoBehaviour< SendPlayerAndEnemyData >.Instance.ChageSexAndWeapon( 1, new byte[]{ 1, 1, 1, 11, 7 } );
			App.LoadLevel( "Battle" );
		}

		if( GUI.Button( new Rect( Screen.width / 2, Screen.height*1/18, Screen.width / 2, Screen.height*2/18 ), "Cut In Start" ) ) {
			SingletonMonoBehaviour< SendPlayerAndEnemyData >.Instance.ChageSexAndWeapon( 1, new byte[]{ 2, 3, 4, 5, 1 } );
			App.LoadLevel( "Battle" );
		}

		if( GUI.Button( new Rect( Screen.width*4/5, Screen.height*18/20, Screen.width / 5, Screen.height / 20 ), "Motion Play" ) ) {
			App.LoadLevel( "TestMotionCheck" );
		}


		if( GUI.Button( new Rect( 0, Screen.height*18/20, Screen.width / 5, Screen.height / 20 ), "Title" ) ) {
			App.LoadLevel( "Startup" );
		}

	}
}
