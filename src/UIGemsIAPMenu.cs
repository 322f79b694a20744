using UnityEngine;
using RalraTo;

public class UIGemsIAPMenu : MonoBehaviour {

	public void CloseMenu()
	{
	}
}
