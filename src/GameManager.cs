/*
 * Keeps one persistent GameManager that starts the game: the first instance survives scene loads
 * and sets up audio, FairyGUI packages and scaling, the main UI and a PlayerManager, while later
 * copies destroy themselves. Awake's order matters: the audio source is fetched before the
 * AudioSourceManager uses it, the music clip is set before the saved state starts or pauses it,
 * and the AudioClips package is added before the button sound is read from it.
 */
using UnityEngine;
using FairyGUI;


public class GameManager : MonoBehaviour
{
    private static GameManager _instance;

    [HideInInspector]
    public bool isInGame = false;

    public UIManager currentUiManager;

    [UnityEngine.Serialization.FormerlySerializedAs("_audioSourceManager")]
    public AudioSourceManager audioSourceManager;

    public AudioSource audioSource;

    public AudioClip[] AudioClips;

    /// <summary>
    /// The public setter lets other code replace the instance without Awake's duplicate check.
    /// </summary>
    public  static GameManager Instance
    {
        set
        {
            _instance = value;

        }

        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);

            MoreMountains.NiceVibrations.MMVibrationManager.iOSInitializeHaptics();
        }
        else
        {
            // Duplicates destroy themselves and skip the rest of Awake.
            Destroy(gameObject);
            return;
        }

        if (audioSourceManager == null)
        {
            // Fetched from this object before the manager is built, since every manager method
            // reads audioSource.
            audioSource = GetComponent<AudioSource>();

            audioSourceManager = new AudioSourceManager(this);
            audioSourceManager.ChangeBGM(0);
            audioSourceManager.ChangeVolume(40);
            audioSourceManager.ReadAudioState();
        }

        UIPackage.AddPackage("UI/Res_Common");

        UIPackage.AddPackage("UI/AudioClips");

        // Design size 1080 by 1920, scaled to match the screen's width or height.
        GRoot.inst.SetContentScaleFactor(1080, 1920, UIContentScaler.ScreenMatchMode.MatchWidthOrHeight);

        UIConfig.buttonSound = (NAudioClip)UIPackage.GetItemAssetByURL("ui://AudioClips/Button");

        // 进行音效调节，声音关闭时保持静音
        if (PlayerPrefs.GetInt(DataEvents.Data_audio_state) == 1)
        {
            // Runs after ReadAudioState, so with sound on the stage volume ends at 0.2 instead of
            // PlayAudio's 1; with sound off, StopAudio's 0 stays.
            Stage.inst.soundVolume = 0.2f;
        }

        if (currentUiManager == null)
        {

            currentUiManager = new UIManager();

            currentUiManager.MainUIManager();
        }

        // Added last, after the UI manager exists.
        gameObject.AddComponent<PlayerManager>();
    }
}
