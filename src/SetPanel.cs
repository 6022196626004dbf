/*
 * Settings screen with audio and vibration toggles saved in PlayerPrefs as 1 for on and 0 for off;
 * a selected button means off. A toggle change writes the state, then OnChengAudioVitate reads it
 * back, sets both buttons to match, and plays or stops audio. Vibration is only stored and shown
 * here.
 */
using FairyGUI;
using UnityEngine;

/// <summary>
/// 设置界面
/// </summary>
public class SetPanel : BasePanel
{
    private GButton btn_audio;
    private GButton btn_vitate;

    public SetPanel(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager)
    {
    }

    protected override void OnInitPannel()
    {
        contentPane.GetChild("btn_back").onClick.Add(() =>
        {
            ToOtherPanel(UIPanelType.MainPanel);
        });
        btn_audio = contentPane.GetChild("btn_audio").asButton;
        btn_vitate = contentPane.GetChild("btn_vitate").asButton;

        btn_audio.onChanged.Add(() =>
        {
            Debug.Log($"btn_audio= {btn_audio.selected.ToString()}");
            // Selecting turns the setting off: selected writes 0, cleared writes 1.
            PlayerPrefs.SetInt(DataEvents.Data_audio_state, btn_audio.selected ? 0 : 1);
            OnChengAudioVitate();
        });
        btn_vitate.onChanged.Add(() =>
        {
            Debug.Log($"btn_vitate= {btn_vitate.selected.ToString()}");
            PlayerPrefs.SetInt(DataEvents.Data_vitate_state, btn_vitate.selected ? 0 : 1);
            OnChengAudioVitate();
        });
    }

    protected override void OnShown()
    {
        OnScaleShow();
        // Shows the saved states (selected means off) each time the screen opens.
        btn_audio.selected = PlayerPrefs.GetInt(DataEvents.Data_audio_state) != 1;
        btn_vitate.selected = PlayerPrefs.GetInt(DataEvents.Data_vitate_state) != 1;
        Debug.Log($"0000==={btn_audio.selected.ToString()}");

    }


    /// <summary>
    /// Reapplies the saved state to the buttons so the UI mirrors PlayerPrefs; audio playback
    /// follows the audio state on every call.
    /// </summary>
    void OnChengAudioVitate()
    {
        if (PlayerPrefs.GetInt(DataEvents.Data_audio_state) == 1)
        {
            btn_audio.selected = false;
            GameManager.Instance.audioSourceManager.PlayAudio();
        }
        else
        {
            btn_audio.selected = true;
            GameManager.Instance.audioSourceManager.StopAudio();
        }
        if (PlayerPrefs.GetInt(DataEvents.Data_vitate_state) == 1)
        {
            btn_vitate.selected = false;
        }
        else
        {
            btn_vitate.selected = true;
        }
    }
}
