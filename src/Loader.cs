/*
 * Draws m_image at full screen height, keeping its aspect ratio and centring it horizontally. For
 * example, a 1024x512 image on a 1920x1080 screen is drawn 2160 wide at x = -120.
 */
using UnityEngine;

public class Loader : MonoBehaviour {
    public Texture2D m_image;
    
    public void OnGUI() {
        float width = m_image.width * Screen.height / m_image.height;
        float posX = ((float)Screen.width - width) * 0.5f;
        
        GUI.DrawTexture( new Rect(posX, 0, width, (float)Screen.height), m_image );
    }
}
