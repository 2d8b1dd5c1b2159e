using UnityEngine;

/// <summary>
/// This script matches the camera's orthogonal size to be able to cover the specified 2D area.
/// The camera must be orthogonal for this to work.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;

    Camera mCam;

    void Start ()
    {
        mCam = camera;
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate ()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // Screen origin is bottom-left, so the bottom-right corner supplies y. Corners
            // (100,500) and (300,200) on 400x600 give rect (0.25, 0.33, 0.5, 0.5) and, with
            // fullSize 1, size 0.5.
            Rect r = new Rect(tl.x / Screen.width, br.y / Screen.height,
                (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

            float screenProportion = fullSize * r.height;

            if (r != mCam.rect) mCam.rect = r;
            if (mCam.orthographicSize != screenProportion) mCam.orthographicSize = screenProportion;
        }
    }
}
