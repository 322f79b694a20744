/*
 * Sets a label's message and its font size, which defaults to 50.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDynamicText : MonoBehaviour {

	public Text TextField;

	public void Initialize(string msg,int fontSize = 50)
	{
		TextField.text = msg;
		TextField.fontSize = fontSize;
	}
}
