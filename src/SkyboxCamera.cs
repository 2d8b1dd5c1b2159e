/*
 * Renders the skybox from a fixed position using the main camera's rotation, with fog switched off
 * only during this camera's render.
 */
using UnityEngine;

public class SkyboxCamera : MonoBehaviour {
    private readonly Vector3 SKYBOX_CAMERA_POSITION = new Vector3(0.0f, 0.55f, -2.0f);
    private Camera m_mainCamera;

    private void Awake() {
        m_mainCamera = Camera.main;
        transform.position = SKYBOX_CAMERA_POSITION;
    }
    private void OnPreRender() {
        transform.rotation = m_mainCamera.transform.rotation;
        RenderSettings.fog = false;
    }
    private void OnPostRender() {
        RenderSettings.fog = true;
    }
}
