/*
 * Makes a collectible bob while uncollected. When the local player's rigidbody enters its trigger
 * during a game, it raises onPickup with its type and amount, plays a sound, and tweens _Alpha and
 * local height from 0 to 1 over 0.5 s before returning to the pool. Initialize must run on each
 * reuse to clear the collected flag; ResetToDefaults cancels tweens and sets _Alpha to 0.
 */
using UnityEngine;

public enum PickupType
{
	TypeA,
	/// <summary>
	/// Gem shares TypeA's value, so the two are interchangeable in switches.
	/// </summary>
	Gem = TypeA
}

public enum PickupAmount
{
	Small,
	Big
}

public class Pickup : MonoBehaviour, IResetToDefaults {
	public GameObject pickupObj;
	private Material pickupMat;
	private PickupType _pickuptype;
	private int _amt;
	private bool _isCollected;

	private const float maxAngleRotate = 30; //in degrees

	public static event System.Action<PickupType, int, GameObject> onPickup; //triggered on pickup, returns info

	void Awake () {
		pickupMat = pickupObj.GetComponent<MeshRenderer> ().material;
	}

	public void Initialize(PickupType ptype, int amt)
	{
		_pickuptype = ptype;
		_amt = amt;
		_isCollected = false;
	}



	void Update () {
		if (!_isCollected) {
			// Bobs ±0.016 around local y 0, discarding any other starting height.
			transform.localPosition = new Vector3 (transform.localPosition.x, Mathf.Sin (Time.time * 3) * 0.016f, transform.localPosition.z);
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.attachedRigidbody != null && col.attachedRigidbody.gameObject == GameManager.Instance.LocalPlayer && !_isCollected && GameManager.Instance.isGameInProgress) {
		
			// Set before the event fires, so later trigger entries are ignored.
			_isCollected = true;
			if(onPickup != null)
			{
				onPickup (_pickuptype, _amt, this.gameObject);
			}
            AudioManager.Instance.PlayAudioClip("GemPickup", 0.5f);

            LeanTween.value(this.gameObject, 0, 1, 0.5f)
                .setOnUpdate((float val) => 
            {
                if (pickupMat != null)
                {
                   pickupMat.SetFloat("_Alpha", val);
                }
                transform.localPosition = new Vector3(transform.localPosition.x, val, transform.localPosition.z);
            })
                .setOnComplete(()=>
            {
                ObjectPool.Instance.ReturnItemToPool(this.gameObject);
            })
                .setEase(LeanTweenType.easeOutCubic);
		}
	}

    public void ResetToDefaults()
    {
        LeanTween.cancel(this.gameObject);

        if (pickupMat != null)
        {
            pickupMat.SetFloat("_Alpha", 0);
        }
    }
}
