/*
 * Gives a pooled explosion fragment a random uniform scale from 0.8 to 1.2, pushes it out from its
 * parent's position on every enable, and restores its starting local position on reset.
 */
using UnityEngine;

public class ExplosionFragment : MonoBehaviour, IResetToDefaults {
	
	private Rigidbody rb;
	private Vector3 defPos;

	void Awake () {
		rb = GetComponent<Rigidbody> ();

		float randScale = Random.Range (0.8f, 1.2f);
		this.transform.localScale = new Vector3 (randScale, randScale, randScale);

		defPos = this.transform.localPosition;
	}

	void OnEnable()
	{
		if (rb != null) {
			rb.AddExplosionForce (100f, transform.parent.position, 1);
		}
	}

	public void ResetToDefaults()
	{
		this.transform.localPosition = defPos;
	}
}
