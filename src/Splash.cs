/*
 * Shows the splash scene for three seconds, then loads the "title" scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine(Suicide());
	}
	
	IEnumerator Suicide() {
		yield return new WaitForSeconds(3);
		SceneManager.LoadScene("title");
	}
}
