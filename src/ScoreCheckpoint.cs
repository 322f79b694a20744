/*
 * Awards one point the first time the local player's collider, which must have a rigidbody, enters
 * this trigger, then raises scoreUpdated; ResetToDefaults rearms it for reuse.
 */
using UnityEngine;

public class ScoreCheckpoint : MonoBehaviour, IResetToDefaults
{
    public static event System.Action scoreUpdated;

    bool isPassed;

    void OnTriggerEnter(Collider col)
    {
        if (col.attachedRigidbody != null && col.gameObject.Equals(VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer))
        {
            if (!isPassed)
            {
                // Set before scoring so repeated entries until the next reset add nothing.
                isPassed = true;

                VELTEREL_WB_Singleton<ScoringSystem>.Instance.IncreaseScore(1, false);

                if (scoreUpdated != null)
                {
                    scoreUpdated.Invoke();
                }
            }
        }
    }

    public void ResetToDefaults()
    {
        isPassed = false;
    }
}
