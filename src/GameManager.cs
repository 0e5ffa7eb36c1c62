/*
 * Runs the tile-matching game screen: it loads a level layout and any saved progress, places tiles
 * in a floor/row/column grid, works out which tiles are free, and handles taps, hints, undo,
 * pause, the countdown and level clear. PreOpen must run before Open, which either plays the
 * placing animation or starts play directly through GameStart. The removed-tile string in
 * Data.Instance.history drives tile state: undo trims it and UpdateHistory replays it onto the
 * tiles. UpdateKeys, UpdateHintKeys and the other Update methods then refresh the free tiles, the
 * hint pair and the buttons. Two coroutines drive the timer and the animated score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

//ゲーム画面
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Resting y of the stalemate banner; CoroutineImpasse slides it up only from this value and
    /// PreOpen puts it back here.
    /// </summary>
    public const int PanelImpasseY = -35;
    public GameObject ProjectManager = null;
    public GameObject LevelCreator;
    public GameObject EventSystem = null;
    public Text TextLevel = null;
    public Text TextScore = null;
    public GameObject ImageBackground = null;
    public GameObject ImageClear = null;
    public GameObject PanelPause = null;
    public GameObject ButtonRetry_en = null;
    public GameObject ButtonRetry_ja = null;
    public Text TextHint = null;
    public Text TextUndo = null;
    public Text TextTime = null;
    public Button ButtonHint = null;
    public Button ButtonUndo = null;
    public Button ButtonGiveup = null;
    public GameObject ImageImpasse = null;
    public GameObject ImageImpasse_en = null;
    public GameObject ImageImpasse_ja = null;
    public GameObject PanelPai = null;
    /// <summary>
    /// Each prefab name, minus the ImagePai prefix, must parse as an integer code base; Awake makes
    /// four tiles per prefab from it.
    /// </summary>
    public Image[] PaiPrefabs;

    private ProjectManager ProjectManagerScript = null;
    IEnumerator TimeCoroutine = null;
    IEnumerator ScoreCoroutine = null;
    /// <summary>
    /// True when no removal history was saved for the level; it selects the animated start and
    /// keeps tiles hidden in PreOpen.
    /// </summary>
    private bool isNew = false;//レベル最初
    /// <summary>
    /// Becomes true on the first match; saving on pause or app suspension happens only after that.
    /// </summary>
    private bool isStart = false;
    /// <summary>
    /// True while the displayed score is still moving toward the real score; CoroutineClear waits
    /// for it to turn false.
    /// </summary>
    private bool isScore = false;
    /// <summary>
    /// Code of the tile picked first in a pair, or empty when none is selected.
    /// </summary>
    private string selectPai = string.Empty;
    /// <summary>
    /// Tile codes indexed by floor, then horizontal half-step (0 to 16), then vertical half-step (0
    /// to 16); an empty string marks an empty cell.
    /// </summary>
    private string[, ,] PaiKeys = new string[Data.PAI_FLOOR, Data.PAI_HEIGHT * 2 - 1, Data.PAI_WIDTH * 2 - 1];
    /// <summary>
    /// Codes of tiles that can currently be taken, rebuilt by UpdateKeys.
    /// </summary>
    private List<string> Keys = new List<string>();
    /// <summary>
    /// Either empty or one matching pair drawn from Keys; empty means stalemate.
    /// </summary>
    private List<string> HintKeys = new List<string>();
    private Dictionary<string, GameObject> Pais = new Dictionary<string, GameObject>();
    private Dictionary<string, PaiController> PaiControllers = new Dictionary<string, PaiController>();
    /// <summary>
    /// Time limit in seconds from the level data; Data.Instance.time holds the elapsed part.
    /// </summary>
    private int time = 0;
    /// <summary>
    /// Score currently shown, which trails Data.Instance.score while CoroutineScore animates it.
    /// </summary>
    private int score = 0;

    private void Awake()
    {
        //牌生成
        foreach (Image prefab in PaiPrefabs)
        {
            // For example, a prefab named ImagePai110 yields tiles 110, 111, 112 and 113.
            int codeBase = int.Parse(prefab.name.Replace("ImagePai", string.Empty));
            for (int i = 0; i < Data.PAI; i++)
            {
                // name is declared inside the loop, so each listener captures its own code rather
                // than the last one.
                string name = (codeBase + i).ToString();
                Image pai = Instantiate(prefab);
                pai.transform.SetParent(PanelPai.transform);
                pai.GetComponent<Button>().onClick.AddListener(delegate { OnClickPai(name); });
                pai.name = name;
                // Position and scale are reset after reparenting; PreOpen later moves each tile
                // into place.
                pai.transform.localPosition = new Vector3(0f, 0f, 0f);
                pai.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        ProjectManagerScript = this.ProjectManager.GetComponent<ProjectManager>();
    }

    private void Start()
    {
        // Only one language variant of the retry button and the stalemate banner is shown.
        bool isEn = Data.Instance.isEn;
        ButtonRetry_en.SetActive(isEn);
        ButtonRetry_ja.SetActive(!isEn);
        ImageImpasse_en.SetActive(isEn);
        ImageImpasse_ja.SetActive(!isEn);
    }

    private void Update()
    {
        
    }

    void OnApplicationPause(bool pause)
    {
        // Saves progress when the app is sent to the background, but only after a match was made
        // and while the game panel is showing.
        if (pause && isStart && Data.Instance.panel == Data.PANEL_GAME)
        {
            ProjectManagerScript.LevelSave(Data.Instance.level, false, false);
        }
    }

    //キー更新
    private void UpdateKeys()
    {
        // A tile is free when it is unmatched, nothing unmatched lies on the floor above within
        // one half-step of it, and at least one horizontal side is open. Side neighbours are
        // looked for two half-steps away, including one half-step up or down, so half-offset tiles
        // also block.
        Keys.Clear();

        int max3 = Data.PAI_FLOOR;
        int max2 = Data.PAI_HEIGHT * 2 - 1;
        int max1 = Data.PAI_WIDTH * 2 - 1;

        for (int k = 0; k < max3; k++)
        {
            for (int j = 0; j < max2; j++)
            {
                for (int i = 0; i < max1; i++)
                {
                    string key = PaiKeys[k, j, i];

                    if (key.Length > 0)
                    {
                        if (PaiControllers[key].IsMatch)
                        {
                            continue;
                        }

                        //検索位置
                        List<int> nexts3 = new List<int>();
                        List<int> nexts2 = new List<int>();
                        List<int> nexts1 = new List<int>();

                        //左チェック
                        bool ChkLeft = true;
                        // Left side checks cells at j - 2 with i - 1, i and i + 1; at the left
                        // edge (j below 2) the side counts as open.
                        if (j > 1)
                        {
                            nexts3.Add(k);
                            nexts2.Add(j - 2);
                            nexts1.Add(i);

                            if (i > 0)
                            {
                                nexts3.Add(k);
                                nexts2.Add(j - 2);
                                nexts1.Add(i - 1);
                            }

                            if (i < max1 - 1)
                            {
                                nexts3.Add(k);
                                nexts2.Add(j - 2);
                                nexts1.Add(i + 1);
                            }

                            for (int n = 0; n < nexts3.Count; n++)
                            {
                                if (PaiKeys[nexts3[n], nexts2[n], nexts1[n]].Length > 0 && !PaiControllers[PaiKeys[nexts3[n], nexts2[n], nexts1[n]]].IsMatch)
                                {
                                    ChkLeft = false;
                                    break;
                                }
                            }
                        }

                        //右チェック
                        bool ChkRight = true;
                        // Right side mirrors the left at j + 2; for j of 15 or 16 there is no cell
                        // there, so the side is open.
                        if (j < max2 - 2)
                        {
                            nexts3.Clear();
                            nexts2.Clear();
                            nexts1.Clear();

                            nexts3.Add(k);
                            nexts2.Add(j + 2);
                            nexts1.Add(i);

                            if (i > 0)
                            {
                                nexts3.Add(k);
                                nexts2.Add(j + 2);
                                nexts1.Add(i - 1);
                            }

                            if (i < max1 - 1)
                            {
                                nexts3.Add(k);
                                nexts2.Add(j + 2);
                                nexts1.Add(i + 1);
                            }

                            for (int n = 0; n < nexts3.Count; n++)
                            {
                                if (PaiKeys[nexts3[n], nexts2[n], nexts1[n]].Length > 0 && !PaiControllers[PaiKeys[nexts3[n], nexts2[n], nexts1[n]]].IsMatch)
                                {
                                    ChkRight = false;
                                    break;
                                }
                            }
                        }

                        //奥チェック
                        bool ChkLower = true;
                        // Floor above: the nine cells within one half-step in both directions on
                        // floor k + 1 are checked; the top floor has nothing above it.
                        if (k < max3 - 1)
                        {
                            nexts3.Clear();
                            nexts2.Clear();
                            nexts1.Clear();

                            nexts3.Add(k + 1);
                            nexts2.Add(j);
                            nexts1.Add(i);

                            if (i > 0)
                            {
                                nexts3.Add(k + 1);
                                nexts2.Add(j);
                                nexts1.Add(i - 1);
                            }

                            if (i < max1 - 1)
                            {
                                nexts3.Add(k + 1);
                                nexts2.Add(j);
                                nexts1.Add(i + 1);
                            }

                            if (j > 0)
                            {
                                nexts3.Add(k + 1);
                                nexts2.Add(j - 1);
                                nexts1.Add(i);

                                if (i > 0)
                                {
                                    nexts3.Add(k + 1);
                                    nexts2.Add(j - 1);
                                    nexts1.Add(i - 1);
                                }

                                if (i < max1 - 1)
                                {
                                    nexts3.Add(k + 1);
                                    nexts2.Add(j - 1);
                                    nexts1.Add(i + 1);
                                }
                            }

                            if (j < max2 - 1)
                            {
                                nexts3.Add(k + 1);
                                nexts2.Add(j + 1);
                                nexts1.Add(i);

                                if (i > 0)
                                {
                                    nexts3.Add(k + 1);
                                    nexts2.Add(j + 1);
                                    nexts1.Add(i - 1);
                                }

                                if (i < max1 - 1)
                                {
                                    nexts3.Add(k + 1);
                                    nexts2.Add(j + 1);
                                    nexts1.Add(i + 1);
                                }
                            }

                            for (int n = 0; n < nexts3.Count; n++)
                            {
                                if (PaiKeys[nexts3[n], nexts2[n], nexts1[n]].Length > 0 && !PaiControllers[PaiKeys[nexts3[n], nexts2[n], nexts1[n]]].IsMatch)
                                {
                                    ChkLower = false;
                                    break;
                                }
                            }
                        }

                        //リストに追加
                        if (ChkLower)
                        {
                            // Example: a tile with a neighbour on its left only is free; one with
                            // neighbours on both sides, or anything on top, is not.
                            if (ChkLeft || ChkRight)
                            {
                                Keys.Add(key);
                            }
                        }
                    }
                }
            }
        }
    }

    //ヒントボタン用キー位置取得
    private void UpdateHintKeys()
    {
        // Shuffles the free tiles by sorting on fresh GUIDs, so each call may return a different
        // pair. It then takes the first tile that has a matching partner among them.
        HintKeys.Clear();
        int length = Keys.Count;
        int[] codes = new int[length];

        for (int i = 0; i < length; i++)
        {
            codes[i] = int.Parse(Keys[i]);
        }

        int[] shuffled = codes.OrderBy(i => Guid.NewGuid()).ToArray();

        for (int i = 0; i < length; i++)
        {
            bool isHint = false;
            int code = shuffled[i];

            for (int j = 0; j < length; j++)
            {
                int next = shuffled[j];
                
                if (code != next)
                {
                    //牌番号基準値
                    int pattern = code >= Data.PAI_KISETSU ? 100 : 10;

                    if (code / pattern == next / pattern)
                    {
                        isHint = true;
                        HintKeys.Add(code.ToString());
                        HintKeys.Add(next.ToString());
                        break;
                    }
                }
            }

            if (isHint)
            {
                break;
            }
        }
    }

    //牌更新
    private void UpdatePai()
    {
        // Switches every tile off first, then on for free tiles, so tiles that became blocked lose
        // their state too.
        foreach (PaiController controller in PaiControllers.Values)
        {
            controller.Tap(false);
        }

        foreach (string key in Keys)
        {
            PaiControllers[key].Tap(true);
        }
    }

    //ヒントボタン
    private void UpdateHint()
    {
        // Remaining hints are the limit minus those used, clamped at zero; the button also needs a
        // pair to exist.
        int hint = Data.HINT - Data.Instance.hint;

        if (hint < 0)
        {
            hint = 0;
        }

        TextHint.text = hint.ToString();
        ButtonHint.enabled = hint > 0 && HintKeys.Count > 0;
    }

    //Undoボタン
    private void UpdateUndo()
    {
        int undo = Data.UNDO - Data.Instance.undo;

        if (undo < 0)
        {
            undo = 0;
        }

        TextUndo.text = undo.ToString();
        // Undo needs both a use left and at least one removed pair in the history.
        ButtonUndo.enabled = undo > 0 && Data.Instance.history.Length > 0;
    }

    //行き詰まり
    private void UpdateImpasse()
    {
        // No matching pair among the free tiles means stalemate; the give-up button is usable only
        // then.
        bool isImpasse = HintKeys.Count == 0;
        
        //行き詰まり
        if (isImpasse)
        {
            ProjectManagerScript.PlayEffect(Data.EFFECT_IMPASSE);
            StartCoroutine(CoroutineImpasse());
        }

        ButtonGiveup.interactable = isImpasse;
    }

    private void UpdateTime()
    {
        // Shows the remaining seconds, the limit minus the elapsed time.
        int time = this.time - Data.Instance.time;
        TextTime.text = time.ToString();
    }

    private void UpdateScore()
    {
        // Formats with group separators, so 12345 shows as 12,345.
        TextScore.text = string.Format("{0:#,0}", score);
    }

    //ゲーム履歴更新
    private void UpdateHistory()
    {
        // Rebuilds tile states from scratch: it resets every tile, then marks each code in the
        // history as taken. The history is a run of three-digit codes, so "101103" gives 101 and
        // 103.
        foreach (PaiController controller in PaiControllers.Values)
        {
            controller.AllReset();
        }

        int roop = Data.Instance.history.Length / Data.PAI_DIGIT;

        for (int i = 0; i < roop; i++)
        {
            string key = Data.Instance.history.Substring(i * Data.PAI_DIGIT, Data.PAI_DIGIT);
            PaiControllers[key].StaticMatch();

        }
    }

    //ゲーム開始
    private void GameStart()
    {
        // Enables input, computes the free tiles, hint pair and buttons, then starts the timer.
        // The stalemate check runs here too, so a loaded board with no pair triggers stalemate
        // handling at once.
        EventSystem.SetActive(true);
        Data.Instance.isBackKey = true;

        UpdateKeys();
        UpdateHintKeys();
        UpdatePai();
        UpdateHint();
        UpdateUndo();
        UpdateImpasse();

        // The coroutine handles are kept so GameStop and the clear sequence can stop them.
        TimeCoroutine = CoroutineTime();
        StartCoroutine(TimeCoroutine);
        ScoreCoroutine = CoroutineScore();
        StartCoroutine(ScoreCoroutine);
    }

    //ゲーム停止
    private void GameStop(bool isReset = true)
    {
        // Disables input, stops both coroutines and restores the time scale, which pause may have
        // left at zero. With isReset the score is zeroed and LevelReset is called for the level.
        EventSystem.SetActive(false);
        Data.Instance.isBackKey = false;
        StopCoroutine(TimeCoroutine);
        StopCoroutine(ScoreCoroutine);

        UnityEngine.Time.timeScale = 1;

        if (isReset)
        {
            Data.Instance.score = 0;
            ProjectManagerScript.LevelReset(Data.Instance.level);
        }
    }

    // 時間カウントコルーチン
    IEnumerator CoroutineTime()
    {
        // WaitForSeconds uses scaled time, so the count halts while pause sets timeScale to 0.
        // When nothing remains, the timeout sound plays, the round stops with reset and the result
        // panel opens with argument 1.
        while (true)
        {
            yield return new WaitForSeconds(1f);
            Data.Instance.time += 1;
            UpdateTime();
            int time = this.time - Data.Instance.time;

            if (time <= 0)
            {
                break;
            }
        }

        ProjectManagerScript.PlayEffect(Data.EFFECT_TIME);

        GameStop();
        ProjectManagerScript.MovePanel(Data.PANEL_RESULT, 1);
    }

    //スコアカウントコルーチン
    IEnumerator CoroutineScore()
    {
        // Every frame moves the shown score toward Data.Instance.score by 1000, 100, 10 or 1, the
        // largest step strictly below the gap, and clamps so it never overshoots. Example: from 0
        // to 1234 it shows 1000, 1100, 1200, 1210, 1220, 1230, then 1231 up to 1234.
        while (true)
        {
            int val = 1;
            int score = Data.Instance.score;

            if (this.score != score)
            {
                int difference = Math.Abs(score - this.score);

                if (difference > 1000)
                {
                    val = 1000;
                }
                else if (difference > 100)
                {
                    val = 100;
                }
                else if (difference > 10)
                {
                    val = 10;
                }

                isScore = true;

                if (this.score > score)
                {
                    if (this.score - val < score)
                    {
                        val = this.score - score;
                    }

                    this.score -= val;
                }
                else if (this.score < score)
                {
                    if (this.score + val > score)
                    {
                        val = score - this.score;
                    }

                    this.score += val;
                }

                UpdateScore();
            }
            else
            {
                isScore = false;
            }

            yield return 0;
        }
    }

    //スタートコルーチン
    IEnumerator CoroutineStart()
    {
        // Places the tiles one by one with a sound, 0.06 s apart, then waits a second before play
        // begins.
        yield return new WaitForSeconds(0.5f);

        foreach (PaiController controller in PaiControllers.Values)
        {
            ProjectManagerScript.PlayEffect(Data.EFFECT_PUT);
            controller.Put();
            yield return new WaitForSeconds(0.06f);
        }

        yield return new WaitForSeconds(1f);
        GameStart();
    }

    //行き詰まりコルーチン
    IEnumerator CoroutineImpasse()
    {
        // Slides the banner up 2 units per frame for 36 frames, 72 in all, only while it is still
        // at rest, so a repeated stalemate does not push it further.
        if (ImageImpasse.transform.localPosition.y == PanelImpasseY)
        {
            for (int i = 0; i < 36; i++)
            {
                Vector3 vec = ImageImpasse.transform.localPosition;
                vec.y += 2f;
                ImageImpasse.transform.localPosition = vec;
                yield return 0;
            }
        }

        // With no undos left, the round is stopped without the reset path, the score is zeroed,
        // the level is reset and the result panel opens with argument 1. Otherwise the player can
        // still undo or give up.
        if (Data.UNDO - Data.Instance.undo <= 0)
        {
            GameStop(false);
            Data.Instance.score = 0;
            ProjectManagerScript.LevelReset(Data.Instance.level);
            ProjectManagerScript.MovePanel(Data.PANEL_RESULT, 1);
        }
    }

    //クリアコルーチン
    IEnumerator CoroutineClear()
    {
        // Waits until the score animation catches up, then stops it; from here on the shown score
        // is set directly.
        yield return new WaitForSeconds(0.2f);
        
        while (true)
        {
            if (isScore)
            {
                yield return 0;
            }
            else
            {
                StopCoroutine(ScoreCoroutine);
                break;
            }
        }

        yield return new WaitForSeconds(0.2f);
        int roop = Data.Instance.history.Length / Data.PAI_DIGIT;

        // Each removed tile adds the level's full time limit (the time field), not the remaining
        // time. Example: a limit of 300 with 144 tiles adds 43,200.
        for (int i = 0; i < roop; i++)
        {
            yield return new WaitForSeconds(0.05f);
            string key = Data.Instance.history.Substring(i * Data.PAI_DIGIT, Data.PAI_DIGIT);
            PaiControllers[key].Fever();

            Data.Instance.score += time;
            score = Data.Instance.score;
            UpdateScore();
        }

        bool isBonus = false;
        int hint = Data.HINT - Data.Instance.hint;

        // Each unused hint adds 1000 and is marked used, so the counter drops to zero; unused
        // undos below work the same way.
        if (hint > 0)
        {
            isBonus = true;

            yield return new WaitForSeconds(0.1f);

            for (int i = 0; i < hint; i++)
            {
                yield return new WaitForSeconds(0.1f);
                Data.Instance.score += 1000;
                score = Data.Instance.score;
                Data.Instance.hint += 1;

                UpdateScore();
                UpdateHint();
            }
        }

        int undo = Data.UNDO - Data.Instance.undo;

        if (undo > 0)
        {
            isBonus = true;

            yield return new WaitForSeconds(0.1f);

            for (int i = 0; i < undo; i++)
            {
                yield return new WaitForSeconds(0.1f);
                Data.Instance.score += 1000;
                score = Data.Instance.score;
                Data.Instance.undo += 1;

                UpdateScore();
                UpdateUndo();
            }
        }

        float wait = isBonus ? 0.5f : 1f;
        yield return new WaitForSeconds(wait);

        // A best score of zero counts as none, so the first clear always records; a tie also
        // records and saves.
        if (Data.Instance.bestScore == 0 || Data.Instance.bestScore <= Data.Instance.score)
        {
            Data.Instance.bestScore = Data.Instance.score;
            ProjectManagerScript.LevelSave(Data.Instance.level, true, true);
        }

        ProjectManagerScript.LevelReset(Data.Instance.level);
        ProjectManagerScript.MovePanel(Data.PANEL_RESULT, 0);
    }

    //開く前操作
    public void PreOpen()
    {
        // Clears the tile maps and the grid, restores the level's saved progress from PlayerPrefs,
        // then parses the layout and places the tiles.
        int level = Data.Instance.level;
        isStart = false;
        selectPai = string.Empty;

        //各ステータス初期化
        Pais.Clear();
        PaiControllers.Clear();
        
        //牌配置リセット

        for (int i = 0; i < Data.PAI_FLOOR;  i++)
        {
            for (int j = 0; j < Data.PAI_WIDTH * 2 - 1; j++)
            {
                for (int k = 0; k < Data.PAI_HEIGHT * 2 - 1; k++)
                {
                    PaiKeys[i, j, k] = string.Empty;
                }
            }
        }
        
        //前回プレイのリストア
        Data.Instance.history = PlayerPrefs.GetString(Data.KEY_HISTORIES + level, string.Empty);
        Data.Instance.score = PlayerPrefs.GetInt(Data.KEY_SCORES + level, 0);
        Data.Instance.bestScore = PlayerPrefs.GetInt(Data.KEY_BESTSCORES + level, 0);
        Data.Instance.hint = PlayerPrefs.GetInt(Data.KEY_HINTS + level, 0);
        Data.Instance.undo = PlayerPrefs.GetInt(Data.KEY_UNDOS + level, 0);
        Data.Instance.time = PlayerPrefs.GetInt(Data.KEY_TIMES + level, 0);
        score = Data.Instance.score;
        // An empty saved history means a fresh start.
        isNew = Data.Instance.history.Length == 0;
        // Level data: three digits of time limit, one digit of floor count, then eight-character
        // tile records.
        string data = ProjectManagerScript.GetLevelData(level);
        string dataTime = data.Substring(0, 3);
        string dataFloor = data.Substring(3, 1);
        time = int.Parse(dataTime);
        int nowFloor = int.Parse(dataFloor);

        //牌を配置
        float firstX = nowFloor * 5;
        float firstY = 0f;
        float horizon = 76f;
        float vertical = 106f;
        float floorX = -8f;
        float floorY = 8f;

        //牌配置リセット
        Transform pais = PanelPai.gameObject.GetComponentInChildren<Transform>();

        foreach (Transform pai in pais)
        {
            pai.gameObject.GetComponent<PaiController>().AllReset();
            pai.gameObject.SetActive(false);
        }

        // Each record is two digits of X, two of Y, one floor digit and a three-digit code base.
        int dataNum = (data.Length - 4) / (Data.PAI_DIGIT + 5);

        for (int i = 0; i < dataNum; i++)
        {
            string nextData = data.Substring(4 + (Data.PAI_DIGIT + 5) * i, 8);
            // Two-digit values 00 to 16 map to -4 to 4 in half-tile steps; for example, 08 gives
            // 0, the centre.
            float pX = -4f + float.Parse(nextData.Substring(0, 2)) * 0.5f;//X(横)
            float pY = -4f + float.Parse(nextData.Substring(2, 2)) * 0.5f;//Y(縦)
            int floor = int.Parse(nextData.Substring(4, 1));//フロア
            int codeBase = int.Parse(nextData.Substring(5, 3));//番号ベース

            // Example: pX 1, pY 0 and floor 2 with nowFloor 3 give x = 15 + 76 - 16 = 75 and y = 0
            // + 0 + 16 = 16.
            Vector3 vec = new Vector3(firstX + horizon * pX + floorX * floor, firstY + vertical * pY + floorY * floor, 0f);

            // A record names a code base; the first of its four codes not yet placed is used, so
            // one base can appear up to four times. A fifth record for the same base places
            // nothing.
            for (int j = 0; j < Data.PAI; j++)
            {
                string key = (codeBase + j).ToString();

                if (!Pais.ContainsKey(key))
                {
                    GameObject pai = PanelPai.transform.Find(key).gameObject;
                    pai.SetActive(true);
                    pai.transform.localPosition = vec;
                    // Moving each tile to the last sibling makes later records draw over earlier
                    // ones.
                    pai.transform.SetAsLastSibling();

                    Pais.Add(key, pai);
                    PaiControllers.Add(key, pai.GetComponent<PaiController>());

                    // The grid index is the value doubled plus 8, so pX -4 lands at 0, 0.5 at 9
                    // and 4 at 16.
                    PaiKeys[floor, (Data.PAI_HEIGHT - 1 + (int)(pX * 2)), (Data.PAI_WIDTH - 1 + (int)(pY * 2))] = key;

                    // On a fresh start the tiles stay hidden for CoroutineStart to place.
                    pai.SetActive(!isNew);
                    break;
                }
            }
        }

        // Levels are shown one-based.
        TextLevel.text = (level + 1).ToString();

        //クリアマーク
        ImageClear.SetActive(Data.Instance.bestScore > 0);

        TextScore.text = string.Format("{0:#,0}", Data.Instance.score);

        // Replays saved removals onto the tiles of a resumed game.
        if (!isNew)
        {
            UpdateHistory();
        }

        UpdateHint();
        UpdateUndo();
        UpdateTime();

        // Returns the stalemate banner to its resting height.
        Vector3 vecImpasse = ImageImpasse.transform.localPosition;
        vecImpasse.y = PanelImpasseY;
        ImageImpasse.transform.localPosition = vecImpasse;
        
        PanelPause.SetActive(false);
    }

    //開いた時操作
    public void Open()
    {
        // Fresh levels get the placing animation before play; resumed ones start at once.
        if (isNew)
        {
            StartCoroutine(CoroutineStart());
        }
        else
        {
            GameStart();
        }
    }

    //一時停止ボタン
    public void OnClickPause()
    {
        // Toggles the pause panel and sets timeScale to 0 while it shows, which freezes the timer.
        // Once a match has happened, progress is saved on each toggle.
        ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);

        PanelPause.SetActive(!PanelPause.activeSelf);

        if (isStart)
        {
            ProjectManagerScript.LevelSave(Data.Instance.level, false, true);
        }

        UnityEngine.Time.timeScale = PanelPause.activeSelf ? 0 : 1;
    }

    //リトライボタン
    public void OnClickRetry()
    {
        // Stops with reset, then reloads the level through PreOpen and Open.
        ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
        GameStop();
        PreOpen();
        Open();
    }

    //レベルにもどるボタン
    public void OnClickBack()
    {
        // Stops without the reset path, so the score is not zeroed and LevelReset is not called
        // before returning to selection.
        ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
        GameStop(false);
        ProjectManagerScript.MovePanel(Data.PANEL_SELECT, 0);
    }

    //ヒントボタン
    public void OnClickHint()
    {
        // Clears the current selection and old hint marks, draws a fresh random pair and
        // highlights it. HintKeys[0] and [1] are read directly, which depends on the button being
        // enabled only while a pair exists.
        ProjectManagerScript.PlayEffect(Data.EFFECT_HELP);

        if (selectPai.Length > 0)
        {
            PaiControllers[selectPai].Select(false);
            selectPai = string.Empty;
        }

        foreach (PaiController controller in PaiControllers.Values)
        {
            controller.Hint(false);
        }

        //ヒント更新
        UpdateHintKeys();

        PaiControllers[HintKeys[0]].Hint(true);
        PaiControllers[HintKeys[1]].Hint(true);
        Data.Instance.hint += 1;
        UpdateHint();
    }

    //Undoボタン
    public void OnClickUndo()
    {
        ProjectManagerScript.PlayEffect(Data.EFFECT_UNDO);

        if (selectPai.Length > 0)
        {
            PaiControllers[selectPai].Select(false);
            selectPai = string.Empty;
        }

        // Drops the last removed pair, six characters, so "101103205207" becomes "101103". Every
        // derived state is then rebuilt from the shortened history.
        int removeLength = Data.PAI_DIGIT * 2;
        Data.Instance.history = Data.Instance.history.Remove(Data.Instance.history.Length - removeLength);
        Data.Instance.undo += 1;

        UpdateHistory();
        UpdateKeys();
        UpdateHintKeys();
        UpdateHint();
        UpdateUndo();
        UpdateImpasse();
        UpdatePai();
    }

    //あきらめるボタン
    public void OnClickGiveup()
    {
        ProjectManagerScript.PlayEffect(Data.EFFECT_BUTTON);
        GameStop();
        ProjectManagerScript.MovePanel(Data.PANEL_RESULT, 0);
    }

    //牌クリック
    public void OnClickPai(string name)
    {
        // Any tap clears the hint marks first.
        foreach (PaiController controller in PaiControllers.Values)
        {
            controller.Hint(false);
        }

        //牌重複
        if (selectPai == name)
        {
            // Tapping the selected tile again deselects it.
            ProjectManagerScript.PlayEffect(Data.EFFECT_SELECT);
            selectPai = string.Empty;
            PaiControllers[name].Select(false);
        }
        else
        {
            //今回の牌と一致しているか
            bool isMatch = false;

            //前回牌選択の有無
            if (selectPai.Length > 0 && selectPai != name)
            {
                //牌番号基準値
                int pattern = int.Parse(name) >= Data.PAI_KISETSU ? 100 : 10;
                isMatch = int.Parse(selectPai) / pattern == int.Parse(name) / pattern;
            }

            //選択牌一致
            if (isMatch)
            {
                ProjectManagerScript.PlayEffect(Data.EFFECT_MATCH);
                PaiControllers[name].Select(true);

                //ランダム展開選択
                int[] randAreas = { Data.MATCH_REDUCTION, Data.MATCH_REDUCTION_R, Data.MATCH_REDUCTION_L, Data.MATCH_EXPANSION };
                // One of four match animations is picked at random and given to both tiles.
                int rand = Random.Range(0, randAreas.Length);
                int area = randAreas[rand];
                PaiControllers[selectPai].Match(area);
                PaiControllers[name].Match(area);

                //消した牌記録
                Data.Instance.history += selectPai + name;
                // Both codes are now in the history, first pick first; from here on pausing saves
                // progress.
                isStart = true;

                //中断牌の消去
                Data.Instance.lastLevel = Data.Instance.level;
                selectPai = string.Empty;

                //加算処理
                int remove = Data.Instance.history.Length / Data.PAI_DIGIT;
                // The score gain is the remaining seconds, at least 1, times the number of tiles
                // removed so far. Example: 120 s left on the third pair gives 120 x 6 = 720.
                int val = time - Data.Instance.time;

                if (val <= 0)
                {
                    val = 1;
                }

                Data.Instance.score += val * remove;
                // Each match gives back two seconds; elapsed time is clamped at zero, so the
                // remaining time never exceeds the limit.
                Data.Instance.time -= Data.TIME;

                if (Data.Instance.time < 0)
                {
                    Data.Instance.time = 0;
                }

                UpdateTime();

                //各種更新
                UpdateKeys();
                UpdateHintKeys();
                UpdateUndo();
                UpdateHint();
                UpdatePai();

                //レベルクリア
                if (remove >= Pais.Count)
                {
                    // With every placed tile removed, input goes off, the timer stops and the
                    // clear sequence starts; the score coroutine keeps running until the shown
                    // score catches up.
                    EventSystem.SetActive(false);
                    Data.Instance.isBackKey = false;
                    StopCoroutine(TimeCoroutine);
                    StartCoroutine(CoroutineClear());
                }
                else
                {
                    // Otherwise the board is checked for stalemate after the change.
                    UpdateImpasse();
                }
            }
            //選択牌違う
            else
            {
                ProjectManagerScript.PlayEffect(Data.EFFECT_SELECT);

                //前回の選択牌キャンセル
                if (selectPai.Length > 0)
                {
                    // A non-matching tap moves the selection to the new tile.
                    PaiControllers[selectPai].Select(false);
                }

                //今回の牌選択
                PaiControllers[name].Select(true);
                selectPai = name;
            }
        }
    }
}
