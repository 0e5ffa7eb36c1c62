/*
 * Holds the game's shared constants and one shared mutable state object, Data.Instance, through
 * which screens read and write the current panel, level, score, elapsed time, hint and undo use,
 * and removal history. The hint, undo and time fields count what has been used or has elapsed. The
 * limits sit in the constants, and the game screen subtracts to get what remains.
 */
using UnityEngine;

public class Data
{
    /// <summary>
    /// Single shared instance, created once when the class is first used; its field initializers
    /// read the system language and PlayerPrefs at that moment.
    /// </summary>
    public static readonly Data Instance = new Data();

    public const int PANEL_X = 1400;
    public const int PANEL_TITLE = 0;//タイトル画面
    public const int PANEL_SELECT = 1;//レベル選択
    public const int PANEL_GAME = 2;//ゲーム画面
    public const int PANEL_RESULT = 3;//リザルト

    //リスト
    public const int HINT = 3;
    public const int UNDO = 3;
    public const int QUESTION = 100;
    public const int VIEW = 20;

    //キー
    public const string KEY_ISSOUND = "Aiozls9";
    /// <summary>
    /// The game screen appends the level number to these keys, for example KEY_SCORES + 3, giving
    /// one saved value per level.
    /// </summary>
    public const string KEY_SCORES = "A980izl_";
    public const string KEY_BESTSCORES = "Aio2izl_";
    public const string KEY_LASTLEVEL = "A81ZYUo";
    public const string KEY_HISTORIES = "AUBNzd1_";
    public const string KEY_TIMES = "AUKNz31_";
    public const string KEY_HINTS = "AjnMz34_";
    public const string KEY_UNDOS = "AopLz39_";
    public const string KEY_COLOR = "A3Zkdod";

    //牌
    public const int PAI_MANZU = 100;
    public const int PAI_SOUZU = 200;
    public const int PAI_PINZU = 300;
    public const int PAI_JIHAI = 400;
    public const int PAI_KISETSU = 500;
    public const int PAI_HANA = 600;
    public const int COUNT_MANZU = 9;
    public const int COUNT_SOUZU = 9;
    public const int COUNT_PINZU = 9;
    public const int COUNT_JIHAI = 7;
    public const int COUNT_KISETSU = 4;
    public const int COUNT_HANA = 4;
    public const int PAI = 4;//同じ牌の最大数
    /// <summary>
    /// History strings are cut into pieces of this width, so every tile code must have exactly
    /// three digits.
    /// </summary>
    public const int PAI_DIGIT = 3;//桁数
    public const int PAI_TOTAL = 144;//牌の合計数
    public const int PAI_WIDTH = 9;
    public const int PAI_HEIGHT = 9;
    public const int PAI_FLOOR = 5;

    //検索エリアマッチ
    public const int MATCH_REDUCTION = 0;//左右が空きで減少、量は毎回増減
    public const int MATCH_REDUCTION_R = 1;//右が空きで減少、量は３で一定
    public const int MATCH_REDUCTION_L = 2;//左が空きで減少、量は３で一定
    public const int MATCH_EXPANSION = 3;

    //効果音
    public const int TIME = 2;//制限時間カウント数
    public const int EFFECT_BUTTON = 0;
    public const int EFFECT_RESET = 1;
    public const int EFFECT_UNDO = 2;
    public const int EFFECT_TIME = 3;
    public const int EFFECT_SELECT = 4;
    public const int EFFECT_PUT = 5;
    public const int EFFECT_MATCH = 6;
    public const int EFFECT_IMPASSE = 7;//行き詰まり
    public const int EFFECT_HELP = 8;
    public const int EFFECT_FAILED = 9;
    public const int EFFECT_CLEARED = 10;
    public const int EFFECT_ENDING = 11;

    public const int ASSIST = 5;//補助色

    public int panel = Data.PANEL_TITLE;
    public int level = 0;
    public int score = 0;
    public int bestScore = 0;
    public int time = 0;
    public int hint = 0;
    public int undo = 0;
    public bool isDebug = false;//デバッグ
    public bool isEn = Application.systemLanguage != SystemLanguage.Japanese;
    public bool isSound = PlayerPrefs.GetInt(Data.KEY_ISSOUND, 1) == 1;
    /// <summary>
    /// -1 until set; the game screen sets it to the current level when a pair is matched.
    /// </summary>
    public int lastLevel = -1;
    public string history = string.Empty;
    public bool isBackKey = true;
    public Color assist = new Color(0.8f, 0.8f, 0.8f);

}
