/*
 * At start, scales UIRoot.manualHeight by 16:9 over the screen's aspect ratio, so 720 on a 4:3
 * screen becomes 960.
 */
using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class UIRootAdjustment : MonoBehaviour {
    private void Start() {
        UIRoot root = GetComponent<UIRoot>();

        int manualHeight = root.manualHeight;
        float ratio = 16f / 9f;
        float current = (float)Screen.width / (float)Screen.height;

        root.manualHeight = Mathf.RoundToInt(manualHeight * (ratio / current));
    }
}
