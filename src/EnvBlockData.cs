/*
 * Carries one environment block's ID inside a level map's block list.
 */
using UnityEngine;

public class EnvBlockData 
{
    public string _ID;
}
