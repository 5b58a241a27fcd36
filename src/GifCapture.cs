/*
 * F5 toggles capture, and while it is on every frame saves a PNG into Captures/GIF with a
 * four-digit number (frame 7 becomes gif_frame_0007.png); the count carries on across toggles.
 */
using System.IO;
using UnityEngine;

public class GifCapture : MonoBehaviour
{
    bool capturing = false;
    int frame = 0;

    void Start()
    {
        Directory.CreateDirectory("Captures/GIF");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            capturing = !capturing;
        }

        if (capturing)
        {
            ScreenCapture.CaptureScreenshot($"Captures/GIF/gif_frame_{frame:D4}.png");
            frame++;
        }
    }
}
