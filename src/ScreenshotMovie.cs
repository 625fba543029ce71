/*
 * Records gameplay to an MP4. It saves one numbered PNG per frame under the persistent data path,
 * re-encodes the PNGs as JPEGs, and hands the sequence to ffmpeg, which writes the video beside
 * the data folder. StartNewRecording clears old images and launches UpdateRecording, which
 * captures until isRecording is cleared. ConvertToJPG clears that flag, converts the frames and
 * launches RenderVideo, which encodes the video and then deletes the images. The flags
 * recordingStarted, isRecording and postProcessing are shared by these coroutines, and they stop a
 * new recording from starting until the previous encode has finished.
 */
using UnityEngine;
using System;
using System.IO;

[Serializable]
public class ScreenshotMovie : MonoBehaviour {
    //please make sure that ffmpeg.exe is located in the ffmpeg/bin folder next to your project's data folder
    
    public string  videoName  = "ReplayVideo";
    public float   frameRate  = 20;
    public bool    isRecording;
    public bool    recordingStarted;
    public bool    postProcessing;
    public float   progress   = 0.1f; 
    /// <summary>
    /// Number of the next frame to capture, so after N captures it is N+1 and the saved frames are
    /// numbered 1 to N.
    /// </summary>
    private int    shotCount  = 1;
    public string  videoPath;
    
    public  System.Collections.IEnumerator  StartNewRecording() {
        if (postProcessing)
            yield break;
        
        if (recordingStarted)
            yield break;
        
        if (isRecording)
            yield break;

        shotCount = 1;
        recordingStarted   = true;
        isRecording        = true;
        // A fixed capture rate makes game time advance by 1/frameRate per frame whatever the real
        // frame time, so each screenshot is exactly one video frame; the cast truncates, so 20.5
        // becomes 20.
        Time.captureFramerate   = (int) frameRate;
        videoPath                    = Application.dataPath + "/../" + videoName + ".mp4";
        // Picks an unused output name: if ReplayVideo.mp4 exists it tries ReplayVideo1.mp4, then
        // ReplayVideo2.mp4 and so on.
        for (int count = 1; File.Exists(videoPath); count ++)
            videoPath                = Application.dataPath + "/../" + videoName + count + ".mp4";
        
        print(Application.persistentDataPath);        
        // Leftover images are removed before capture starts so older frames don't mix into the new
        // numbered sequence; any path containing .jpg or .png matches.
        string[] fileEntries = Directory.GetFiles(Application.persistentDataPath);
        foreach(string fileName in fileEntries)
            if (fileName.Contains(".jpg") ||   fileName.Contains(".png")) {
                File.Delete(fileName);
                yield return null;
            }
                
        StartCoroutine(UpdateRecording());
    }

    public  System.Collections.IEnumerator  UpdateRecording() {
        int width  = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        while (recordingStarted) {
            if (!isRecording)
                break;
            
            // Four-digit zero-padded names such as 0001.png match the %04d pattern that
            // RenderVideo later passes to ffmpeg.
            string name = string.Format("{0}/{1:D04}.png", Application.persistentDataPath, shotCount);
            Application.CaptureScreenshot(name);
            shotCount++;
            yield return null;                    
        }
        
        Destroy(tex);                        
    }

    /// <summary>
    /// Stops capture, then turns every PNG into a JPEG and starts encoding; a call with no recording
    /// started, or a second call while this runs, returns at once.
    /// </summary>
    public  System.Collections.IEnumerator  ConvertToJPG() {
        isRecording = false;
        // Game time goes back to the real frame time once the capture stops.
        Time.captureFramerate = 0;

        if (postProcessing || !recordingStarted)
            yield break;
        
        postProcessing = true;
        
        if (recordingStarted) {
            progress = 0.1f;
            Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
            for(int  i=  1;  i < shotCount;  i ++) {
                String  name  = string.Format("{0}/{1:D04}.png", Application.persistentDataPath, i);
                WWW  www  = new WWW("file://" + name);
                yield return  www;
                // A frame that fails to load is skipped and keeps its PNG, so no JPEG is written
                // for that number.
                if (www.error != null) {
                    www.Dispose();
                    continue;
                }
                File.Delete(name);
                www.LoadImageIntoTexture(texture);
                www.Dispose();
                JPGEncoder encoder   = new JPGEncoder(texture, 100f);
                while (!encoder.isDone)
                    yield return null;
                
                name   = string.Format("{0}/{1:D04}.jpg", Application.persistentDataPath, i);                
                File.WriteAllBytes(name, encoder.GetBytes());
                // Example: with shotCount 11 (ten frames), i=5 gives about 0.45, while i=1 gives
                // about 0.09, which is raised to the 0.1 floor.
                progress = Mathf.Clamp((float)i/ shotCount, 0.1f, 1);
            }
            
            Destroy(texture);
            // postProcessing stays true until RenderVideo finishes, so no new recording or
            // conversion can start while encoding runs.
            StartCoroutine(RenderVideo());
        }
        
        recordingStarted = false;
    }

    public  System.Collections.IEnumerator  RenderVideo() {
        String program = Application.dataPath + "/../ffmpeg/bin/ffmpeg.exe";
        // With frameRate 20 this builds -r 20 -i "<persistent>/%04d.jpg" "<videoPath>"; placing -r
        // before -i sets the rate at which the input images are read.
        String arguments = "-r " + frameRate + " -i \"" + Application.persistentDataPath + "/%04d.jpg" + "\" \""+videoPath+"\"";
        System.Diagnostics.Process  myProcess  = new System.Diagnostics.Process( );
        myProcess.StartInfo.FileName  = program;
        myProcess.StartInfo.Arguments  = arguments;
        myProcess.Start( );
        // Polling HasExited once per frame lets the game keep running while ffmpeg encodes.
        while (!myProcess.HasExited)
            yield return null;
        myProcess.Dispose();
        
        string[] fileEntries = Directory.GetFiles(Application.persistentDataPath);
        foreach(string fileName in fileEntries)
            if (fileName.Contains(".jpg") ||   fileName.Contains(".png")) {
                File.Delete(fileName);
                yield return null;
            }
        
        
        postProcessing = false;
    }
}
