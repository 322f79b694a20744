/*
 * Spawns a row of pooled pickups along the generator's local z axis for its parent
 * EnvironmentBlock and returns them when that block resets. Awake records the default type and
 * amount, zeroes its rotation, and registers with the block. GeneratePickups rolls
 * spawnProbability and starts a coroutine that places one pickup per frame. Collected pickups
 * leave pickupList through the onPickup handler, so ReturnPickupsToPool returns only those still
 * held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Attach to EnvironmentBlock and provide min and max count each block can have
/// </summary>
public class PickupGenerator : MonoBehaviour {

	public PickupType pickupType;
	public int minCount;
	public int maxCount;
	public PickupAmount pickupAmt;
    public int spawnProbability; //range 1 - 100

	const float distanceBetweenPickups=0.6f;
	List<GameObject> pickupList = new List<GameObject> ();

	/// <summary>
	/// Value passed to each Pickup: Small gives 1, Big gives 5.
	/// </summary>
	Dictionary<PickupAmount, int> pickupAmtValues = new Dictionary<PickupAmount, int> 
	{
		{ PickupAmount.Small, 1 },
		{ PickupAmount.Big, 5 }
	};

	void Awake()
	{
        defPickupType = pickupType;
        defAmt = pickupAmt;

        this.transform.localEulerAngles = Vector3.zero;
        EnvironmentBlock eb = VELTEREL_Utilities.GetComponentForTypeInParent<EnvironmentBlock>(this.gameObject);
        eb.RegisterPickupGenerator(this);
	}

    private void OnEnable()
    {
        Pickup.onPickup += Pickup_onPickup;
    }

    private void OnDisable()
    {
        Pickup.onPickup -= Pickup_onPickup;
    }

    private void Pickup_onPickup(PickupType ptype, int amt, GameObject pickupObj)
    {
        if (pickupList.Contains(pickupObj))
        {
            pickupList.Remove(pickupObj);
        }
    }

    public void GeneratePickups()
    {
        // Rolls 1 to 100 inclusive, so a spawnProbability of 30 spawns 30% of the time, 0 never
        // spawns and 100 always spawns.
        int probability = Random.Range(1, 101);
        if(probability <= spawnProbability)
        {
            // The count ranges from minCount to maxCount inclusive.
            int count = Random.Range(minCount, maxCount + 1);
            StartCoroutine(CreatePickups(count));
        }
    }

	IEnumerator CreatePickups(int n)
	{
		var dir = 1;

		for (int i=0;i<n; i++)
		{
			GameObject pup = GetPickupObjFor (pickupType);
			Pickup pupscript = pup.GetComponent<Pickup> ();
			pupscript.Initialize (pickupType, pickupAmtValues [pickupAmt]);

			// Alternates outward from the center. For n = 3, z is 0, -0.6, +0.6; for n = 4, the
			// added 0.3 gives 0.3, -0.3, 0.9, -0.9.
			var scale = (i + 1) / 2;
			var zPos = dir * scale * distanceBetweenPickups;


			if (n % 2 == 0) {
				zPos += 0.3f;
			}

			pup.transform.SetParent (this.transform);
			pup.transform.localPosition = new Vector3 (0, 0, zPos);
			pickupList.Add (pup);

			dir *= -1;

			yield return null;
		}
	}

	GameObject GetPickupObjFor(PickupType type)
	{
		GameObject returnObj = null;

		switch (type) {
		case PickupType.Gem: returnObj = ObjectPool.Instance.GetItemFromPool (Tags.GameTags.Pickup, "DiamondPickup"); break;
		}

		return returnObj;
	}

    PickupType defPickupType;
    PickupAmount defAmt;

    public void ReturnPickupsToPool()
    {
        pickupType = defPickupType;
        pickupAmt = defAmt;

        // Walks the list backwards before clearing it.
        for (int i = pickupList.Count - 1; i >= 0; i--)
       {
            ObjectPool.Instance.ReturnItemToPool(pickupList[i]);
        }
        pickupList.Clear();
    }
}
