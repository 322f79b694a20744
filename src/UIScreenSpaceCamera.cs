/*
 * Sets this object's Canvas plane distance to 5 on Awake and assigns Camera.main as its render
 * camera both on enable and on start.
 */
using UnityEngine;

public class UIScreenSpaceCamera : MonoBehaviour {
    Canvas canvas;

    private void Awake() {
        canvas = GetComponent<Canvas>();
        canvas.planeDistance = 5;
    }

    private void OnEnable() {
        canvas.worldCamera = Camera.main;
    }

    void Start () {
        canvas.worldCamera = Camera.main;
    }
}
