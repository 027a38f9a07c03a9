/*
 * Draws a smoothed frame time and frame rate in the top-left corner of the screen.
 */
using UnityEngine;
 
public class FPSDisplay : MonoBehaviour {
 
    float deltaTime = 0.0f;
 
    void Update() {
        // Each frame moves the average 5% of the way toward the newest frame time, which damps
        // flicker.
        deltaTime += (Time.deltaTime - deltaTime) * 0.05f;
    }
 
    void OnGUI() {
        GUIStyle style = new GUIStyle();     
        Rect rect = new Rect(10, 10, 100, 20); 
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = 40;
        style.normal.textColor = new Color(0, 0, 1);
        style.fontStyle = FontStyle.Bold;   
        float msec = deltaTime * 1000.0f;
        // Example: an average of 0.02 s shows as 20.0 ms (50 fps).
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
 
}
