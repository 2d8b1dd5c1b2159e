/*
 * Chooses texture resolution and frame rate from system memory, then loads the game scene. The
 * object persists across scene loads. In Start it picks a memory profile. For each configured
 * material it unloads any texture already assigned, then assigns one loaded from Resources under
 * the low or high folder, using the name at the same index in m_textures or m_menuTextures. On
 * quit it sets every material's texture reference to null.
 */
using UnityEngine;

public class TextureLoader : MonoBehaviour {
    private const string LOW_PATH = "Textures/Low/";
    private const string HIGH_PATH = "Textures/High/";
    private const int HIGH_MEMORY_REQ = 700; // Minimum for high res (700MB)
    /// <summary>
    /// Medium profile threshold for iOS; nothing reads it.
    /// </summary>
    private const int MEDIUM_MEMORY_REQ_IOS = 400;
    private const int MEDIUM_MEMORY_REQ = 512; // Minimum for medium res (512)

    private enum MemoryProfile {
        ULTRA_LOW= 0,
        LOW= 1,
        HIGH= 2
    }
    
    public Material [] m_resMaterials;
    /// <summary>
    /// These names are paired by index with m_resMaterials, so this array needs at least as many
    /// entries or the loop in LoadTexturesForRes throws; the same rule holds for m_menuTextures.
    /// </summary>
    public string [] m_textures;
    public Material [] m_menuResMaterials;
    public string [] m_menuTextures;
    
    private MemoryProfile m_activeMemoryProfile;
    private int m_activeMemorySize;
    
    private void Awake() {
        DontDestroyOnLoad(gameObject);
    }
    
    public void Start() {
        // Textures are assigned synchronously before the scene load is requested.
        LoadTexturesForRes();
        Application.LoadLevel( "Game" );
    }
    
    private void LoadTexturesForRes() {
        // systemMemorySize is reported in megabytes. For example, 600 reaches 512 but not 700,
        // giving LOW: low-resolution game textures, high-resolution menu textures and 30 fps.
        m_activeMemorySize = SystemInfo.systemMemorySize;
        m_activeMemoryProfile = MemoryProfile.ULTRA_LOW;
        if (m_activeMemorySize >= MEDIUM_MEMORY_REQ) {
            m_activeMemoryProfile = MemoryProfile.LOW;
        }
        
        if (m_activeMemorySize >= HIGH_MEMORY_REQ) {
            m_activeMemoryProfile = MemoryProfile.HIGH;
        }
        
		string main = LOW_PATH;
		string menu = LOW_PATH;
		
		switch (m_activeMemoryProfile) {
			default:
        	case MemoryProfile.ULTRA_LOW: {
                main = LOW_PATH;
				menu = LOW_PATH;
				Application.targetFrameRate = 30;
            } break;
			case MemoryProfile.LOW: {
                main = LOW_PATH;
				menu = HIGH_PATH;
				Application.targetFrameRate = 30;
            } break;
			case MemoryProfile.HIGH: {
                main = HIGH_PATH;
				menu = HIGH_PATH;
				Application.targetFrameRate = 60;
            } break;
		}
        
        int i;
        for (i = 0; i < m_resMaterials.Length; i++) {
        	// The old texture is unloaded before its replacement is loaded; Resources.Load returns
        	// null for a missing path, which leaves the material without a texture.
        	if (m_resMaterials[i].mainTexture) {
				Resources.UnloadAsset(m_resMaterials[i].mainTexture);
			}
            m_resMaterials[i].mainTexture = Resources.Load(string.Format("{0}{1}",main,m_textures[i])) as Texture;
        }
        
        for (i = 0; i < m_menuResMaterials.Length; i++) {
			if (m_menuResMaterials[i].mainTexture) {
				Resources.UnloadAsset(m_menuResMaterials[i].mainTexture);
			}
            m_menuResMaterials[i].mainTexture = Resources.Load(string.Format("{0}{1}",menu,m_menuTextures[i])) as Texture;
        }
    }
    
    private void OnApplicationQuit() {
        int i;
        for (i = 0; i < m_resMaterials.Length; i++) {
            m_resMaterials[i].mainTexture = null;
        }
        for (i = 0; i < m_menuResMaterials.Length; i++) {
            m_menuResMaterials[i].mainTexture = null;
        }
    }
}
