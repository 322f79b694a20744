/*
 * Plays a burst of gem fragments. Initialize shows and unfreezes every child fragment and lets
 * physics scatter them for one second. It then freezes each fragment and tweens it, over 0.75 to 1
 * second, to the world point of the screen's top-right corner. Each arrival hides that fragment
 * and bumps a counter, and the object returns to the pool when the counter reaches the fragment
 * count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fragments : MonoBehaviour
{
    [SerializeField]
    private Transform[] fragments;

    private int fragTweenCompleteCount                  = 0;

    public void Initialize()
    {
        // Resetting the counter here lets a pooled instance finish again after reuse.
        fragTweenCompleteCount                          = 0;
        for(int i = 0; i < fragments.Length; i++)
        {
            fragments[i].GetComponent<MeshRenderer>().enabled = true;
            fragments[i].GetComponent<Rigidbody>().isKinematic = false;
        }   
        
        StartCoroutine(AnimateGems());
    }

    [ContextMenu("AlignChildren")]
    public void GeneratePoints()
    {
        // Only the children are fragments; this transform itself is left out.
        fragments                                       = System.Array.FindAll(transform.GetComponentsInChildren<Transform>(), t => t != transform);

        for(int i = 0; i < fragments.Length; i++)
        {
            // Places each fragment on a sphere of radius 0.25 around the centre.
            fragments[i].localPosition                  = Random.onUnitSphere * 0.25f;
        }
    }
    IEnumerator AnimateGems()
    {
        yield return new WaitForSeconds(1f);
        
        Vector3 pos                                     = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

        for(int i = 0; i < fragments.Length; i++)
        {
            GameObject gem = fragments[i].gameObject;
            gem.GetComponent<Rigidbody>().isKinematic   = true;
            LeanTween.move(gem, pos, Random.Range(0.75f, 1f)).setEase(LeanTweenType.easeOutCubic).setOnComplete(() => 
                { 
                    gem.GetComponent<MeshRenderer>().enabled    = false;
                    GemFragmentCompletedTween();
                });
        }
    }

    public void GemFragmentCompletedTween()
    {
        fragTweenCompleteCount                          += 1;
        if(fragTweenCompleteCount == fragments.Length)
        {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
        }
    }
}
