/*
 * Each time the object is enabled and AlignToUIElement is set, waits 0.2 seconds through a
 * LeanTween value tween, then reparents under that element and moves to its local origin.
 */
using UnityEngine;





// This script aligns 3d objects to a UI element



public class ScreenToWorldAlignObject : MonoBehaviour

{



    public RectTransform AlignToUIElement;



    void OnEnable()

    {

        if (AlignToUIElement != null)

        {

            LeanTween.value(gameObject, 0, 1, 0.2f).setOnComplete(() =>

            {

                transform.SetParent(AlignToUIElement.transform);

                transform.localPosition = Vector3.zero;

            });

        }

    }

}
