/*
 * Writes the given message into the notification's text. The icon-name and texture overloads also
 * call the image show and hide helpers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInfoNotification : MonoBehaviour {
	public Text infoText;

	public void Initialize(string info)
	{
		infoText.text = info;
	}

	public void Initialize(string info,string iconName)
	{
		infoText.text = info;

		HideRawImage ();
		ShowImage ();
	}



	public void Initialize(string info,Texture tex)
	{
		infoText.text = info;
		ShowRawImage ();
		HideImage ();
	}

	void HideImage()
	{
		
	}

	void ShowImage()
	{
		
	}



	void HideRawImage()
	{
		
	}

	void ShowRawImage()
	{
		
	}
}
