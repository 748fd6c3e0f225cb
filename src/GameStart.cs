/*
 * Shows the opening screen. Init clears the darkness overlay, and StartGame requests microphone
 * permission; whether or not it is granted, the start button is then attached and the start sound
 * plays. The first tap closes the game with the main-menu message, and the startGame flag ignores
 * later taps.
 */
using UnityEngine;
using System.Collections;

public class GameStart : Game {

	bool startGame;

	protected override void Init () {

		Debug.Log("------- GameStart.Init");

		PUBLIC.DARKNESS.setAlpha(0);
	}

	protected override void StartGame () {

		Debug.Log("------- GameStart.StartGame");

		StartCoroutine(StartMicro());
	
	}

	IEnumerator StartMicro () {

		yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);
		if (Application.HasUserAuthorization(UserAuthorization.Microphone)) {
			Debug.Log("Microphone enabled");
		}
		else {
			Debug.Log("Microphone disabled");
		}

		go();
	}

	void go () {
		
		Debug.Log("------- GameStart.go");
		
		Menu.attachTapAction(gameObject, "button-start", onStart);
		
		SoundStartPlay();
	}

	void onStart () {

		Debug.Log("onStart: startGame=" + startGame);

		if (!startGame) {
			startGame = true;
			onKillMessage = MESSAGE_MAIN_MENU;
			Close();
		}
	}
}
