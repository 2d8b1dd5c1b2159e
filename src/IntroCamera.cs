using UnityEngine;

///
/// IntroCamera
/// 
/// 
public class IntroCamera : MonoBehaviour
{
    /////////////////////////////////////////////////////////////////////////////////////////////////////

    public IntroCamera()
    {
    }

    ///
    /// Awake callback override
    /// 
    private void Awake()
    {
        // Off by default; no outro turns it on.
        camera.enabled = false;
    }

    ///
    /// OnEnable callback override
    /// 
    private void OnEnable()
    {
        // Level initialize, start and outro end all disable the camera, so it never stays on past
        // the outro.
        EventManager.OnLevelInitialized += HandleLevelInitialized;
        EventManager.OnLevelStarted += HandleLevelStarted;
        EventManager.OnLevelOutroStarted += HandleLevelOutroStarted;
        EventManager.OnLevelOutroEnded += HandleLevelOutroEnded;
    }

    ///
    /// OnDisable callback override
    /// 
    private void OnDisable()
    {
        EventManager.OnLevelInitialized -= HandleLevelInitialized;
        EventManager.OnLevelStarted -= HandleLevelStarted;
        EventManager.OnLevelOutroStarted -= HandleLevelOutroStarted;
        EventManager.OnLevelOutroEnded -= HandleLevelOutroEnded;
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    ///
    /// HandleLevelStarted method
    /// 
    private void HandleLevelStarted(Level level)
    {
        camera.enabled = false;
    }

    ///
    /// HandleLevelInitialized method
    /// 
    private void HandleLevelInitialized(Level level)
    {
        camera.enabled = false;
    }

    ///
    /// HandleLevelOutroStarted method
    /// 
    private void HandleLevelOutroStarted(Level level)
    {
        // No level conclusion is an intro slide, so every outro leaves this camera off.
    }

    ///
    /// HandleLevelOutroEnded method
    /// 
    private void HandleLevelOutroEnded(Level level)
    {
        camera.enabled = false;
    }
}
