using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TitleScreen : MonoBehaviour {
	public static TitleScreen instance;

	public Button AdButton;

	void Awake() {
		instance = this;
	}

	public void StartGame() {
		if (SaveData.seOn) {
			GameData.buttonAudio.Play();
		}
		// MapSystem.Start builds the stack from initStack, so a run needs at least one sweet.
		if (GameData.initStack.Count == 0) {
			GameData.initStack.Add(1);
		}
		SceneManager.LoadScene("main");
	}
}
