using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each value is the id of its sound in the audio table.
/// </summary>
public enum ButtonSound
{
    Button = 1,
    Open = 2,
    Close = 3,
}

public class ZPlaySound : MonoBehaviour
{
    /// <summary>
    /// The enum value doubles as the audio table id passed to PlayAudio.
    /// </summary>
    public ButtonSound type = ButtonSound.Button;
    // Use this for initialization
    void Awake()
    {
        // Needs a Button on the same object; without one the AddListener call throws.
        Button button = GetComponent<Button>();
        button.onClick.AddListener(() =>
        {
            PlaySound();
        });
    }

    public void PlaySound()
    {
        AudioManager<GameAudioManager, ZTableAudio.Entry>.Instance.PlayAudio((int)type, 1f, null, false);
    }

}
