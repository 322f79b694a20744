/*
 * Moves the given player object to the placeholder child's world position.
 */
using UnityEngine;

public class PlayerPlaceholderBlock : MonoBehaviour
{
    public GameObject placeholder;

    public void Initialize(GameObject playerObj)
    {
        playerObj.transform.position = placeholder.transform.position;
    }
}
