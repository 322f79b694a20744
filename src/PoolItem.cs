/*
 * Plain per-object settings for pooling: two behaviour flags plus a minimum and maximum count,
 * both 1 by default.
 */
using UnityEngine;

public class PoolItem :MonoBehaviour 
{
    public bool isSingleUse                         = false;
    public bool isActiveAfterReturn                 = false;
    public int minCount                             = 1;
    public int maxCount                             = 1;
}
