/*
 * Shows exactly one of two objects: landscapeMode for either landscape orientation and
 * portraitMode for every other orientation. It sets them once at Start and again whenever the
 * screen orientation changes.
 */
using UnityEngine;

public class CameraControllerOrientation : MonoBehaviour
{
    private ScreenOrientation m_screenOrientation;
    public GameObject portraitMode;
    public GameObject landscapeMode;

    void Start()
    {
        m_screenOrientation = Screen.orientation;
        if (m_screenOrientation == ScreenOrientation.LandscapeLeft || m_screenOrientation == ScreenOrientation.LandscapeRight)
        {
            landscapeMode.SetActive(true);
            portraitMode.SetActive(false);
        }
        else
        {
            landscapeMode.SetActive(false);
            portraitMode.SetActive(true);
        }
    }

    void Update()
    {
        // Comparing against the stored orientation makes the swap run only on frames where the
        // orientation changed, not on every frame.
        if (m_screenOrientation != Screen.orientation)
        {
            m_screenOrientation = Screen.orientation;
            if (m_screenOrientation == ScreenOrientation.LandscapeLeft || m_screenOrientation == ScreenOrientation.LandscapeRight)
            {
                landscapeMode.SetActive(true);
                portraitMode.SetActive(false);
            }
            else
            {
                landscapeMode.SetActive(false);
                portraitMode.SetActive(true);
            }
        }
    }
}
