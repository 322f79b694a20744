/*
 * Closes the gem store by returning its object to the pool.
 */
using UnityEngine;
using RalraTo;

public class UIGemsIAPMenu : MonoBehaviour {

	public void CloseMenu()
	{
		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
	}
}
