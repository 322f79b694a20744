/*
 * Returns the object's current local scale as its outline dimensions, read fresh on every call.
 */
using UnityEngine;

public class DesiredOutlineDimensions : MonoBehaviour {

	private Vector3 dimensions;

	public Vector3 GetDimensions()
	{
		dimensions											= transform.localScale;
		return dimensions;
	}

}
