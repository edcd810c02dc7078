/*
 * Measures frame rate with an endless coroutine started in Start. Every frequency seconds of real
 * time it divides the frames counted by the elapsed real time and writes the rounded value to the
 * text label.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
    public Text text;
    public float frequency = 0.5f;
    public int FramesPerSec { get; protected set; }
	
    void Start ()
    {
        StartCoroutine(FPS());
    }
	
    private IEnumerator FPS()
    {
        for (;;){
            // Capture frame-per-second
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            // Waiting in real time keeps the reading independent of Time.timeScale. For example,
            // 30 frames in 0.5 s gives 60 fps.
            yield return new WaitForSecondsRealtime(frequency);
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;
		
            // Display it
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            text.text = FramesPerSec + " fps";
        }
    }
}
