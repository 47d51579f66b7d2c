/*
 * Draws two buttons side by side near the bottom of the screen on every immediate-mode GUI pass.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FSP_Samples
{
    public class PVPMenu : MonoBehaviour
    {
        void OnGUI()
        {
            // Create interface:
            float x = 60;
            // Subtracting 50 from the screen height leaves a 10-pixel gap below the 40-pixel-tall
            // buttons.
            float y = Screen.height - 50;
            if (GUI.Button(new Rect(x, y, 110, 40), "XXXX"))
            {
            }
            x += 120;
            if (GUI.Button(new Rect(x, y, 110, 40), "XXXX"))
            {
            }
        }
    }
}
