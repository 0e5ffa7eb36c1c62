/*
 * Sets up screen scaling, a pool of audio sources and the panel managers, and routes the Android
 * back key between panels. A static hook runs before the first scene loads and stores isSafeArea,
 * which Awake then reads to pick the canvas match mode. Awake also fills the AudioSources list and
 * finds the four managers by tag. Start depends on both: it starts the background music on the
 * first source and calls PreOpen on the select and result managers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ProjectManager : MonoBehaviour
{
    public Canvas Canvas;
    public GameObject[] Panels;
    public GameObject EventSystem;
    public AudioClip[] AudioClips;
    public AudioClip bgm;
    private List<AudioSource> AudioSources = new List<AudioSource>();
    private const int AUDIOSOURCE = 15;

    private TitleManager  TitleManager;
    private SelectManager SelectManager;
    private GameManager   GameManager;
    private ResultManager ResultManager;

    // ノッチがある端末はMatchWidthOrHeightを0にする。ない端末は1にする
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void InitializeBeforeSceneLoad()
    {
        var baseWidth = 750f;
        var baseHeight = 1334f;
        // baseRate reduces to safeArea.height / 1334, so sw scales the 750 base width by the same
        // ratio; for example a safe area 667 high gives sw 375, and a safe width of 375 or less
        // then sets isSafeArea.
        var baseRate = 1f - (baseHeight - Screen.safeArea.height) / baseHeight;
        var sw = baseWidth * baseRate;
        isSafeArea = (sw >= Screen.safeArea.width);
        if (isSafeArea)
        {
            Screen.fullScreen = false; // フルスクリーン化を解除する
        }
    }

    private void Awake()
    {
        // CanvasScaler matches the width at 0 and the height at 1.
        var value = isSafeArea ? 0 : 1;
        Canvas.GetComponent<CanvasScaler>().matchWidthOrHeight = value;

        // 同時再生の上限数分AudioSourceを追加してリストに格納する
        for (var i = 0; i < AUDIOSOURCE; i++)
        {
            this.gameObject.AddComponent<AudioSource>();
        }
        // GetComponents returns every AudioSource on this object, so the list holds the 15 added
        // above plus any that were already attached.
        AudioSource[] tempAudioSources = GetComponents<AudioSource>();
        for (int i = 0; i < tempAudioSources.Length; i++)
        {
            // The first source is kept for looping background music, which Start assigns, while
            // the rest do not play on awake.
            if (i == 0)
            {
                tempAudioSources[i].playOnAwake = true;
                tempAudioSources[i].loop = true;
                tempAudioSources[i].volume = 0.7f;
            }
            else
                tempAudioSources[i].playOnAwake = false;
            AudioSources.Add(tempAudioSources[i]);
        }

        // 別スクリプトに処理を持たせているため、ここで取得しておく
        TitleManager  = GameObject.FindGameObjectWithTag("TitleManager").GetComponent<TitleManager>();
        SelectManager = GameObject.FindGameObjectWithTag("SelectManager").GetComponent<SelectManager>();
        GameManager   = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        ResultManager = GameObject.FindGameObjectWithTag("ResultManager").GetComponent<ResultManager>();
    }

    private void Start()
    {
        AudioSources[0].clip = bgm;
        AudioSources[0].Play();
        MuteMusic();
        
        SelectManager.PreOpen();
        ResultManager.PreOpen();
    }

    private void Update()
    {
        // The Escape key stands for the Android back button, and it is handled only while
        // Data.Instance.isBackKey is set.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (Data.Instance.isBackKey)
                {
                    switch (Data.Instance.panel)
                    {
                        // 中央
                        case Data.PANEL_TITLE:
                            Application.Quit();
                            break;
                        // 選択
                        case Data.PANEL_SELECT:
                            PlayEffect(Data.EFFECT_BUTTON);
                            MovePanel(Data.PANEL_TITLE, 0);
                            break;
                        // ゲーム
                        case Data.PANEL_GAME:
                            GameManager.OnClickPause();
                            break;
                        // リザルト
                        case Data.PANEL_RESULT:
                            PlayEffect(Data.EFFECT_BUTTON);
                            MovePanel(Data.PANEL_SELECT, 0);
                            break;
                    }
                }
            }
        }
    }
}
