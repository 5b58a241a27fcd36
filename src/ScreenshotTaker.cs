/*
 * Saves a screenshot as screenshot.png on each F key press, reusing that one file name.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotTaker : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F))
        {
            ScreenCapture.CaptureScreenshot("screenshot.png");
            Debug.Log("Screenshot saved!");
        }
    }
}
