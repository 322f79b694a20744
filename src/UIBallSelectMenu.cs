/*
 * Fills a menu with one pooled selector entry per character record and parents each entry under
 * BallsTransform. Initialize populates the list that ResetToDefaults returns to the pool and
 * clears. CloseMenu returns only the menu object itself to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBallSelectMenu : MonoBehaviour, IResetToDefaults
{
    public Transform BallsTransform;

    private List<GameObject> Balls = new List<GameObject>();

    public void Initialize() {
        LoadBalls();
    }

    void LoadBalls() {

        var balls = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllCharactersData();
        for (int i = 0; i < balls.Count; i++) {
            var obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_BallSelector");
            obj.transform.SetParent(BallsTransform);
            // SetParent keeps the world transform by default, which can leave a non-unit local
            // scale, so scale is reset to one after reparenting.
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<UIBallSelector>().Initialize(balls[i]);
            Balls.Add(obj);
        }
    }



    public void CloseMenu()
    {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
    }

    public void ResetToDefaults()
    {
        for (var i = 0; i < Balls.Count;i++)
        {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(Balls[i]);
        }
        // Cleared so the next Initialize starts from an empty list.
        Balls.Clear();
    }

}
