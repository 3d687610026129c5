/*
 * Switches straight to the AdTester scene as soon as this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdTestHook : MonoBehaviour
{
	void Start ()
	{
		SceneManager.LoadScene("AdTester");
	}
}
