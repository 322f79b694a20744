/*
 * On each enable, copies the current environment's top and bottom hex colors into the sibling
 * UIGradient, leaving it unchanged when none is set.
 */
using UnityEngine;
[RequireComponent(typeof(UIGradient))]
public class UIBGEnvColor : MonoBehaviour {

	UIGradient grad;

	void Awake()
	{
		grad = GetComponent<UIGradient>();
	}
	void OnEnable () {
		EnvironmentColor clr = VELTEREL_WB_Singleton<GameManager>.Instance.CurrentEnvColor;
		if(clr!=null)
		{
			grad.m_color1 =VELTEREL_Utilities.hexToColor(clr.TopColor);
			grad.m_color2 = VELTEREL_Utilities.hexToColor(clr.BottomColor);
		}
	}


}
