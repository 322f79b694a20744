/*
 * Animates a level object by moving or rotating it along one axis with LeanTween, started either
 * from OnEnable (Move, Rotate) or after the local player enters its trigger collider and a chance
 * roll succeeds (the OnTrigger types). The enum choices pick an ease pair and a coroutine; the
 * coroutines space the tweens with WaitForSeconds equal to each tween's duration, and the tweens
 * write the position through the UpdatePosition helpers or rotate around an axis. Awake records
 * the local pose and rigidbody flags, and OnDisable cancels everything and restores them, so
 * re-enabling starts over from the recorded pose.
 */
using UnityEngine;

using System.Collections;



// It moves or rotates objects

public class VELTEREL_TransformManipulator : MonoBehaviour

{



    #region Enums



    public enum ManipulationType

    {

        Static, Move, Rotate, OnTriggerMove, OnTriggerRotate, OnTriggerFreeFall

    }



    public enum OnAxis

    {

        X, Y, Z, NX, NY, NZ

    }



    public enum MoveType

    {

        Sin, SuddenInSlowBack, Step, Once

    }



    public enum RotateType

    {

        Normal, HalfAndBack, Step, Once

    }



    public enum Speed

    {

        /// <summary>
        /// The value divides _speedTimeFactor in GetTimeFromSpeedVal: Low gives 3 s, Medium 1.5 s,
        /// Fast 0.75 s per tween.
        /// </summary>
        Low = 1, Medium = 2, Fast = 4

    }



    public enum MoveAmount

    {

        /// <summary>
        /// Distances in local units read by GetMoveAmt; Custom uses _customMoveAmount instead of
        /// its own value.
        /// </summary>
        Small = 7, Medium = 12, Large = 17, Custom = 18

    }



    #endregion



    #region Data members



    /// <summary>
    /// Ease used by MoveOnce and, for the OnTriggerMove and OnTriggerRotate types, by
    /// RotateBasedOnAxis.
    /// </summary>
    [HideInInspector]

    public LeanTweenType _onTriggerEaseType = LeanTweenType.linear;

    public ManipulationType _type;

    [HideInInspector]

    public OnAxis _axis;

    [HideInInspector]

    public MoveType _moveType;

    [HideInInspector]

    public RotateType _rotType;

    [HideInInspector]

    public Speed _speed;

    [HideInInspector]

    public MoveAmount _moveAmt;



    /// <summary>
    /// Degrees per rotation tween; HalfAndBack flips its sign each swing, and OnEnable copies it to
    /// _defRotAngle so it can be restored.
    /// </summary>
    [HideInInspector]

    public float _rotAngle;

    [HideInInspector]

    public float _startDelay;

    /// <summary>
    /// Duration of each step tween in MoveStep and in Rotate for RotateType.Step; _stepWait is the
    /// pause added after it.
    /// </summary>
    [HideInInspector]

    public float _stepTime;

    [HideInInspector]

    public float _stepWait;

    /// <summary>
    /// Steps per direction in MoveStep; below 1 the coroutine ends after its start delay.
    /// </summary>
    [HideInInspector]

    public int _moveStepCount;

    [HideInInspector]

    public float _customMoveAmount;





    /// <summary>
    /// This is passed to VELTEREL_Utilities.GetChance on each trigger entry, and it decides whether
    /// the object reacts at all.
    /// </summary>
    [HideInInspector]

    public int _onTriggerChance;



    const float _speedTimeFactor = 3f;

    const float _moveAmtFactor = 4f;

    const float halfBackRotateWait = 0.2f;



    /// <summary>
    /// Captured once in Awake, so OnDisable returns the object to the pose it had when first
    /// awoken, and UpdatePositionFromDef offsets from it.
    /// </summary>
    Vector3 _defPos;

    Quaternion _defRot;

    float _defRotAngle;

    /// <summary>
    /// Position at the start of each step, read by the step tween so steps add up instead of each
    /// starting from _defPos.
    /// </summary>
    Vector3 _currPos;

    LeanTweenType _easeTypeFirstHalf;

    LeanTweenType _easeTypeSecondHalf;



    float zOffsetFromPlayer;

    Collider _TriggerCollider;

    /// <summary>
    /// Guards the delayed trigger reaction so it runs at most once per enable; cleared in
    /// OnDisable.
    /// </summary>
    bool _isTriggerred;

    Rigidbody rb;

    /// <summary>
    /// Copies of the rigidbody flags taken in Awake, written back on disable after free fall has
    /// turned gravity on.
    /// </summary>
    bool defRbGravityVal;
    bool defRbIsKinematicVal;



    #endregion



    #region Unity APIs



    void Awake()

    {

        _defPos = transform.localPosition;

        _defRot = transform.localRotation;



        BoxCollider[] cols = transform.GetComponents<BoxCollider>();

        for (int i = 0; i < cols.Length; i++)

        {

            // If several trigger BoxColliders exist, the last in GetComponents order is used; with
            // none, OnTriggerEnter does nothing.
            if (cols[i].isTrigger)

            {

                _TriggerCollider = cols[i];

            }

        }



        rb = GetComponent<Rigidbody>();



        if (rb != null)

        {

            defRbGravityVal = rb.useGravity;
            defRbIsKinematicVal = rb.isKinematic;

        }

    }



    void OnEnable()

    {

        // Recorded on each enable so OnDisable can undo HalfAndBack's sign flips.
        _defRotAngle = _rotAngle;

        StartMovementBasedOnType();

    }



    void OnDisable()

    {
        // Loops, tweens and pending trigger reactions stop with the object, so none outlive the
        // reset below and OnEnable starts the only loop.
        StopAllCoroutines();

        LeanTween.cancel(gameObject);

        // HalfAndBack flips the angle each swing; the authored one comes back.
        _rotAngle = _defRotAngle;

        if (rb != null)
        {
            // The body is made kinematic before the pose is reset; both flags then return to their
            // Awake values below.
            rb.isKinematic = true;
        }

        transform.localPosition = _defPos;

        transform.localRotation = _defRot;



        if (_TriggerCollider != null)

        {

            _TriggerCollider.enabled = true;

        }



        _isTriggerred = false;



        if (rb != null)

        {

            rb.useGravity = defRbGravityVal;
            rb.isKinematic = defRbIsKinematicVal;

        }

    }



    void OnTriggerEnter(Collider col)

    {

        // The check compares the object of the collider's attached rigidbody, so a child collider
        // of the player also counts.
        if (_TriggerCollider != null && col.attachedRigidbody != null && col.attachedRigidbody.gameObject.Equals(VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer))

        {

            // The trigger is switched off on the first player entry whether or not the chance roll
            // succeeds, so each enable gets one roll; OnDisable turns it back on.
            _TriggerCollider.enabled = false;



            if (_type == ManipulationType.OnTriggerMove)

            {

                if (VELTEREL_Utilities.GetChance(_onTriggerChance) && !_isTriggerred)

                {

                    // A value tween from 0 to 1 over a random 0.1 to 0.2 seconds serves only as a
                    // delay; LeanTween.cancel in OnDisable drops a reaction still pending.
                    LeanTween.value(gameObject, 0, 1, Random.Range(0.1f, halfBackRotateWait)).setOnComplete(() =>

                    {

                        // Checked again inside the callback so a reaction already started is not
                        // repeated.
                        if (!_isTriggerred)

                        {

                            _isTriggerred = true;

                            DecideMoveTypeAndStart();

                        }

                    });

                }



            }

            if (_type == ManipulationType.OnTriggerRotate)

            {

                if (VELTEREL_Utilities.GetChance(_onTriggerChance) && !_isTriggerred)

                {

                    LeanTween.value(gameObject, 0, 1, Random.Range(0.1f, halfBackRotateWait)).setOnComplete(() =>

                    {

                        if (!_isTriggerred)

                        {

                            _isTriggerred = true;

                            DecideRotateTypeAndStart();

                        }

                    });

                }

            }

            if (_type == ManipulationType.OnTriggerFreeFall)

            {

                if (VELTEREL_Utilities.GetChance(_onTriggerChance) && !_isTriggerred)

                {

                    LeanTween.value(gameObject, 0, 1, Random.Range(0.1f, halfBackRotateWait)).setOnComplete(() =>

                    {

                        if (!_isTriggerred)

                        {

                            _isTriggerred = true;

                            // Free fall only turns gravity on; the body's isKinematic stays as
                            // authored.
                            rb.useGravity = true;

                        }

                    });

                }

            }





        }

    }



    #endregion



    #region Movement Methods



    void StartMovementBasedOnType()

    {

        // Only Move and Rotate start on enable; the OnTrigger types wait for OnTriggerEnter, and
        // OnTriggerFreeFall matches no case, so nothing starts here for it.
        switch (_type)

        {

            case ManipulationType.Move:

                DecideMoveTypeAndStart();

                break;

            case ManipulationType.Rotate:

                DecideRotateTypeAndStart();

                break;

            case ManipulationType.OnTriggerMove:

                break;

            case ManipulationType.OnTriggerRotate:

                break;

            case ManipulationType.Static:

                break;

        }

    }



    void DecideRotateTypeAndStart()

    {

        switch (_rotType)

        {

            case RotateType.Normal:

                _easeTypeFirstHalf = LeanTweenType.linear;

                StartCoroutine(Rotate(false));

                break;

            case RotateType.HalfAndBack:

                // HalfAndBack eases in and out, and Rotate flips the angle after each swing so the
                // object swings back.
                _easeTypeFirstHalf = LeanTweenType.easeInOutSine;

                StartCoroutine(Rotate(false));

                break;

            case RotateType.Step:

                _easeTypeFirstHalf = LeanTweenType.linear;

                StartCoroutine(Rotate(true));

                break;

            case RotateType.Once:

                StartCoroutine(RotateOnce());

                break;

        }

    }



    void DecideMoveTypeAndStart()

    {

        switch (_moveType)

        {

            case MoveType.Sin:

                _easeTypeFirstHalf = LeanTweenType.easeInOutSine;

                _easeTypeSecondHalf = LeanTweenType.easeInOutSine;

                StartCoroutine(Move());

                break;

            case MoveType.SuddenInSlowBack:

                // Fast start on the way out, linear return.
                _easeTypeFirstHalf = LeanTweenType.easeOutExpo;

                _easeTypeSecondHalf = LeanTweenType.linear;

                StartCoroutine(Move());

                break;

            case MoveType.Step:



                _easeTypeFirstHalf = LeanTweenType.linear;

                _easeTypeSecondHalf = LeanTweenType.linear;

                StartCoroutine(MoveStep());

                break;

            case MoveType.Once:

                StartCoroutine(MoveOnce());

                break;

        }



    }



    private void RotateBasedOnAxis(float t)

    {

        LeanTweenType _ease = _easeTypeFirstHalf;



        // OnTriggerFreeFall is not included here, so it keeps the rotate type's ease.
        if (_type == ManipulationType.OnTriggerMove || _type == ManipulationType.OnTriggerRotate)

        {

            _ease = _onTriggerEaseType;

        }



        switch (_axis)

        {

            case OnAxis.X:

                // Each call turns the object by _rotAngle from its current rotation, so repeated
                // calls add up.
                LeanTween.rotateAround(gameObject, Vector3.right, _rotAngle, t).setEase(_ease);

                break;

            case OnAxis.Y:

                LeanTween.rotateAround(gameObject, Vector3.up, _rotAngle, t).setEase(_ease);

                break;

            case OnAxis.Z:

                LeanTween.rotateAround(gameObject, Vector3.forward, _rotAngle, t).setEase(_ease);

                break;

            case OnAxis.NX:

                LeanTween.rotateAround(gameObject, -Vector3.right, _rotAngle, t).setEase(_ease);

                break;

            case OnAxis.NY:

                LeanTween.rotateAround(gameObject, -Vector3.up, _rotAngle, t).setEase(_ease);

                break;

            case OnAxis.NZ:

                LeanTween.rotateAround(gameObject, -Vector3.forward, _rotAngle, t).setEase(_ease);

                break;

        }



    }



    private void OppositeRotateAngle()

    {

        _rotAngle = _rotAngle * -1;

    }



    /// <summary>
    /// Offsets are always from _defPos, so the tween value is an absolute displacement: NY with val
    /// 7 puts y at _defPos.y - 7.
    /// </summary>
    private void UpdatePositionFromDef(float val)

    {

        switch (_axis)

        {

            case OnAxis.X:

                transform.localPosition = new Vector3(_defPos.x + val, _defPos.y, _defPos.z);

                break;

            case OnAxis.Y:

                transform.localPosition = new Vector3(_defPos.x, _defPos.y + val, _defPos.z);

                break;

            case OnAxis.Z:

                transform.localPosition = new Vector3(_defPos.x, _defPos.y, _defPos.z + val);

                break;

            case OnAxis.NX:

                transform.localPosition = new Vector3(_defPos.x - val, _defPos.y, _defPos.z);

                break;

            case OnAxis.NY:

                transform.localPosition = new Vector3(_defPos.x, _defPos.y - val, _defPos.z);

                break;

            case OnAxis.NZ:

                transform.localPosition = new Vector3(_defPos.x, _defPos.y, _defPos.z - val);

                break;

        }

    }



    /// <summary>
    /// Same axis mapping, measured from the given position instead of _defPos.
    /// </summary>
    private void UpdatePositionFromReference(float val, Vector3 pos)

    {

        switch (_axis)

        {

            case OnAxis.X:

                transform.localPosition = new Vector3(pos.x + val, pos.y, pos.z);

                break;

            case OnAxis.Y:

                transform.localPosition = new Vector3(pos.x, pos.y + val, pos.z);

                break;

            case OnAxis.Z:

                transform.localPosition = new Vector3(pos.x, pos.y, pos.z + val);

                break;

            case OnAxis.NX:

                transform.localPosition = new Vector3(pos.x - val, pos.y, pos.z);

                break;

            case OnAxis.NY:

                transform.localPosition = new Vector3(pos.x, pos.y - val, pos.z);

                break;

            case OnAxis.NZ:

                transform.localPosition = new Vector3(pos.x, pos.y, pos.z - val);

                break;

        }

    }



    #endregion



    #region Co-routines



    IEnumerator MoveOnce()

    {



        yield return new WaitForSeconds(_startDelay);



        float t = GetTimeFromSpeedVal();

        float amt = GetMoveAmt();

        // The later setEase replaces the earlier one, so this single move uses _onTriggerEaseType;
        // the object then stays at the end offset until disabled.
        LeanTween.value(gameObject, 0, amt, t).setEase(_easeTypeFirstHalf).setOnUpdate(UpdatePositionFromDef).setEase(_onTriggerEaseType);

    }



    IEnumerator Move()

    {

        yield return new WaitForSeconds(_startDelay);



        float t = GetTimeFromSpeedVal();

        float amt = GetMoveAmt();



        while (true)

        {

            // Each leg lasts t and the wait matches it, so out and back run one after the other:
            // at Medium speed and Medium amount, 12 units out over 1.5 s, then back over 1.5 s.
            LeanTween.value(gameObject, 0, amt, t).setEase(_easeTypeFirstHalf).setOnUpdate(UpdatePositionFromDef);

            yield return new WaitForSeconds(t);



            LeanTween.value(gameObject, amt, 0, t).setEase(_easeTypeSecondHalf).setOnUpdate(UpdatePositionFromDef);

            yield return new WaitForSeconds(t);

        }

    }





    IEnumerator MoveStep()

    {



        transform.localPosition = _defPos;



        yield return new WaitForSeconds(_startDelay);



        // Each step covers a quarter of the move amount, e.g. Medium gives 12 / 4 = 3 units per
        // step.
        float amt = GetMoveStepAmt();

        // With no steps there is nothing to move.
        if (_moveStepCount < 1)

            yield break;

        int cycleCount = 0;

        int dir = 1;

        while (true)

        {

            // Each outward run starts exactly from the default position, so returning runs do not
            // carry any offset into the next cycle.
            if (cycleCount % 2 == 0)

            {

                transform.localPosition = _defPos;

            }



            for (int i = 0; i < _moveStepCount; i++)

            {

                _currPos = transform.localPosition;



                // dir flips after each cycle, so with 4 steps of 3 units the object moves 12 units
                // out in four steps, then 12 back in four steps.
                LeanTween.value(gameObject, 0, amt * dir, _stepTime).setEase(_easeTypeFirstHalf)

                    .setOnUpdate((float val) =>

                    {

                        UpdatePositionFromReference(val, _currPos);

                    });



                // The wait covers the step tween plus the pause, so _currPos is read only after
                // the previous step has finished.
                yield return new WaitForSeconds(_stepTime + _stepWait);

            }

            dir = dir * -1;

            cycleCount++;

        }



    }



    IEnumerator RotateOnce()

    {

        yield return new WaitForSeconds(_startDelay);



        float t = GetTimeFromSpeedVal();



        RotateBasedOnAxis(t);

    }



    IEnumerator Rotate(bool isStep)

    {

        yield return new WaitForSeconds(_startDelay);



        float t;



        if (isStep)

        {

            t = _stepTime;

        }

        else

        {

            t = GetTimeFromSpeedVal();

        }



        while (true)

        {



            // With Normal at 90 degrees and Medium speed, the object turns a further 90 degrees
            // every 1.5 s.
            RotateBasedOnAxis(t);



            yield return new WaitForSeconds(t);



            // After a HalfAndBack swing the angle's sign flips and a 0.2 s pause follows, giving
            // +45, -45, +45 and so on.
            if (_rotType == RotateType.HalfAndBack)

            {

                OppositeRotateAngle();

                yield return new WaitForSeconds(halfBackRotateWait);

            }



            if (isStep)

            {

                yield return new WaitForSeconds(_stepWait);

            }

        }



    }



    #endregion



    #region Helper Methods



    float GetTimeFromSpeedVal()

    {

        return _speedTimeFactor / ((float)_speed);

    }



    float GetMoveAmt()

    {

        if (_moveAmt == MoveAmount.Custom)

            return _customMoveAmount;

        return (float)_moveAmt;

    }



    float GetMoveStepAmt()

    {

        // Custom amounts are quartered too, e.g. 20 gives 5 units per step.
        if (_moveAmt == MoveAmount.Custom)

            return (_customMoveAmount / _moveAmtFactor);

        return ((float)_moveAmt / _moveAmtFactor);

    }



    #endregion

}
