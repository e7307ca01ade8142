/*
 * Shows a smoothed frame time and frame rate in the top-right corner of the screen.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    public class FpsDisplay : MonoBehaviour
    {
        private float deltaTime = 0.0f;

        void Update()
        {
            // Moves the average 10% of the way toward each new frame time, so a single slow frame
            // only nudges it.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        }

        void OnGUI()
        {
            int width = Screen.width, height = Screen.height;

            GUIStyle style = new GUIStyle();

            // The label area spans the full width and 2% of the height in integer maths, e.g. 21
            // pixels on a 1080 high screen.
            Rect rect = new Rect(0, 0, width, height * 2 / 100);
            style.alignment = TextAnchor.UpperRight;
            // Font size is height*2/80 in integer maths, e.g. 27 on a 1080 high screen.
            style.fontSize = height * 2 / 80;
            style.normal.textColor = Color.magenta;
            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;
            string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
            GUI.Label(rect, text, style);
        }
    }
}
