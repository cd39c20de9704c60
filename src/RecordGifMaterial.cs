using System.IO;
using UnityEngine;

public class RecordGifMaterial : MonoBehaviour 
{
 
    public string folder = "ScreenshotFolder";
    public int FramesCapturedPerSecond = 15;

    private int RecordedFrameCount;
    private float RecordingTimeLeft;

    private void StartRecording()
    {
        RecordingTimeLeft = 3f;
        RecordedFrameCount = 0;
        Time.captureFramerate = FramesCapturedPerSecond;
        // Capture rates of 30 or fewer wait two vertical syncs per frame, higher rates wait one.
        if (FramesCapturedPerSecond <= 30)
            QualitySettings.vSyncCount = 2;
        else
            QualitySettings.vSyncCount = 1;

        Directory.CreateDirectory(folder);
    }

    private void StopRecording()
    {
        RecordingTimeLeft = 0;
        Time.captureFramerate = 0;
        QualitySettings.vSyncCount = 1;
    }

    void Update()
    {
        if (Input.GetKeyDown("i"))
        {
            if (RecordingTimeLeft <= 0)
            {
                StartRecording();
            }
            else                
                StopRecording();
        }


        if (RecordingTimeLeft > 0f)
        {
            // {1:D04} zero-pads the counter, so files run 0000 shot.png, 0001 shot.png and sort in
            // frame order.
            var name = string.Format("{0}/{1:D04} shot.png", folder, RecordedFrameCount++);

            Application.CaptureScreenshot(name);

            RecordingTimeLeft -= Time.deltaTime;
            if (RecordingTimeLeft <= 0f)
                StopRecording();
        }
    }

}
