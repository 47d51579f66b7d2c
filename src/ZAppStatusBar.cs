/*
 * Copies inspector settings into ZAndroidStatusBar on Awake: dimmed becomes the inverse of
 * statusBar, and statusBarState takes the chosen state.
 */
using UnityEngine;

/// <summary>应用状态栏配置</summary>
public class ZAppStatusBar : MonoBehaviour
{
    [Tooltip("状态栏是否显示状态及通知")]
    public bool statusBar;
    [Tooltip("状态栏样式")]
    public ZAndroidStatusBar.States states = ZAndroidStatusBar.States.Visible;

    private void Awake()
    {
        ZAndroidStatusBar.dimmed = !statusBar;
        ZAndroidStatusBar.statusBarState = states;
    }
}
