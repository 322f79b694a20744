/*
 * Restores a hinged piece's starting local rotation on enable and on reset; joint limits are off
 * while it is enabled, and reset turns them back on.
 */
using UnityEngine;

public class HingeJointBehaviour : MonoBehaviour, IResetToDefaults
{
    private HingeJoint hj;

    private Quaternion rot;

    void Awake()
    {
        hj = GetComponent<HingeJoint>();
        rot = this.transform.localRotation;
    }

    void OnEnable()
    {
        hj.useLimits = false;
        this.transform.localRotation = rot;
    }

    public void ResetToDefaults()
    {
        hj.useLimits = true;
        this.transform.localRotation = rot;
    }
}
