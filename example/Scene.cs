// The one scene the scripts expect, made as Unity's player loads it: each panel holds its manager,
// every public field of a script is wired to the object named as the field, and every button to its
// handler. Art and sound are blank placeholders.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps no state of its own. The GameObject constructor puts each object it makes in Player's root
/// list, Add moves it under its parent, and Prefab takes templates back out, so Find and Wire see
/// only what stays in the scene.
/// </summary>
public static class Scene
{
    static readonly string[] Effects = { "button", "reset", "undo", "time", "select", "put", "match", "impasse", "help", "failed", "cleared", "ending" };

    // The tile faces that level data can name: 9 of each suit, 7 honours, 4 seasons and 4 flowers.
    static readonly int[] PaiCodes = new[] { (100, 9), (200, 9), (300, 9), (400, 7), (500, 4), (600, 4) }
        .SelectMany(group => Enumerable.Range(1, group.Item2).Select(i => group.Item1 + i * 10)).ToArray();

    // Builds the scene, loads it and runs its first frame.
    public static void Start()
    {
        // Build must come first, because Load runs the BeforeSceneLoad methods and then Awake on
        // every active root, so the objects and their wired fields must already exist. The Frame
        // after it sends Start and the first Update.
        Build();
        Player.Load();
        Player.Frame();
    }

    // The first object of the scene whose path ends with the given names, as "PanelGame/TextLevel".
    public static GameObject Find(string path) => Player.SceneObjects().First(o => At(o.transform, path));

    // Whether the object's path ends with the given names.
    public static bool At(Transform transform, string path) => ("/" + Path(transform)).EndsWith("/" + path);

    /// <summary>
    /// Joins names from the root down, as Canvas/PanelGame/TextLevel. At puts a slash before both
    /// sides so only whole names match: Game/TextLevel does not match that path, but
    /// PanelGame/TextLevel does.
    /// </summary>
    static string Path(Transform transform) => (transform.parent == null ? "" : Path(transform.parent) + "/") + transform.name;

    /// <summary>
    /// The new object starts as a root and is moved under parent when one is given. Components are
    /// added in the order given, and since Build runs before Load, no Awake is sent yet.
    /// </summary>
    static GameObject Add(Transform parent, string name, params Type[] components)
    {
        var gameObject = new GameObject(name);
        if (parent != null)
            gameObject.transform.SetParent(parent);
        foreach (var type in components)
            gameObject.AddComponent(type);
        return gameObject;
    }

    /// <summary>
    /// Gives the button an Image and a Button and hooks the handler, named as a string, to target
    /// with any fixed args. ButtonApp0 and ButtonApp1 reach the same handler with 0 and 1.
    /// </summary>
    static GameObject Button(Transform parent, string name, Component target, string handler, params object[] args)
    {
        var button = Add(parent, name, typeof(Image), typeof(Button));
        button.GetComponent<Button>().onClick.AddPersistentListener(target, handler, args);
        return button;
    }

    /// <summary>
    /// Tags the panel with its script's type name, as TitleManager, so FindGameObjectWithTag finds
    /// it while it is active. x places the four panels at 0, 1400, 2800 and 4200.
    /// </summary>
    static T Panel<T>(Transform canvas, string name, int x) where T : MonoBehaviour
    {
        var panel = Add(canvas, name, typeof(T));
        panel.tag = typeof(T).Name;
        panel.transform.localPosition = new Vector3(x, 0, 0);
        return panel.GetComponent<T>();
    }

    /// <summary>
    /// Children whose names start with Number or Score get a Text and all others an Image; a null
    /// handler leaves the click unhooked. Once Player.Prefab removes the root from the scene, the
    /// template is reached only through the field that holds it, and Wire never fills its script's
    /// fields.
    /// </summary>
    static GameObject Prefab(string name, Type script, string handler, params string[] children)
    {
        var prefab = Add(null, name, typeof(Image), typeof(Button), script);
        if (handler != null)
            prefab.GetComponent<Button>().onClick.AddPersistentListener(prefab.GetComponent(script), handler);
        foreach (var child in children)
            Add(prefab.transform, child, child.StartsWith("Number") || child.StartsWith("Score") ? typeof(Text) : typeof(Image));
        Player.Prefab(prefab);
        return prefab;
    }

    static void Build()
    {
        // Player.Press looks for a root named EventSystem and refuses every press while it is
        // inactive, so this object must stay a root.
        var canvas = Add(null, "Canvas", typeof(Canvas), typeof(CanvasScaler)).transform;
        Add(null, "EventSystem");
        var project = Add(null, "ProjectManager", typeof(ProjectManager)).GetComponent<ProjectManager>();
        // Each effect clip is 13230 samples at 44100 Hz, so 0.3 s long, and bgm lasts 60 s. The
        // clips keep the order of Effects.
        project.AudioClips = Effects.Select(effect => AudioClip.Create(effect, 13230, 1, 44100, false)).ToArray();
        project.bgm = AudioClip.Create("bgm", 44100 * 60, 1, 44100, false);
        var creator = Add(null, "LevelCreator", typeof(LevelCreator)).GetComponent<LevelCreator>();
        (creator._time, creator._paiCount, creator._xPaiCount, creator._yPaiCount, creator._zPaiCount, creator._isRandom) = (180, 36, 9, 9, 5, false);

        var title = Panel<TitleManager>(canvas, "PanelTitle", 0);
        var t = title.transform;
        Add(t, "ImageLogo", typeof(Image));
        Add(t, "ImageLogo_ja", typeof(Image));
        Add(t, "ImageBird", typeof(Image));
        Button(t, "ButtonSoundOff", title, "OnclickSound");
        Button(t, "ButtonSoundOn", title, "OnclickSound");
        Button(t, "ButtonHowto_en", title, "OnClickHowto");
        Button(t, "ButtonHowto_ja", title, "OnClickHowto");
        Button(t, "ButtonLicense", title, "OnClickLicense");
        Button(t, "ButtonPlay", title, "OnClickPlay");
        var company = Add(t, "PanelCompany", typeof(Image)).transform;
        Button(company, "ButtonCompany", title, "OnClickCompany");
        Button(company, "ButtonApp0", title, "OnClickApp", 0);
        Button(company, "ButtonApp1", title, "OnClickApp", 1);
        var howto = Add(t, "PanelHowto", typeof(Image));
        Add(howto.transform, "ImageHowto_en", typeof(Image));
        Add(howto.transform, "ImageHowto_ja", typeof(Image));
        Button(howto.transform, "ButtonClose", title, "OnClickClose");
        // Deactivated only after its children exist. SceneObjects still lists inactive objects, so
        // Wire can hand them to fields, but Awake does not reach their components until
        // SetActive(true).
        howto.SetActive(false);
        var license = Add(t, "PanelLicense", typeof(Image));
        Button(license.transform, "ButtonClose", title, "OnClickClose");
        license.SetActive(false);

        var select = Panel<SelectManager>(canvas, "PanelSelect", 1400);
        var s = select.transform;
        Add(s, "ImageSelect_en", typeof(Image));
        Add(s, "ImageSelect_ja", typeof(Image));
        Button(s, "ButtonBack", select, "OnClickBack");
        Button(s, "ButtonAssist", select, "OnClickAssist");
        Button(s, "ButtonEdit", select, "OnClickEdit");
        Button(s, "ButtonLevelUp", select, "OnClickLevelUp");
        Button(s, "ButtonLevelDown", select, "OnClickLevelDown");
        Add(s, "TextUnlock", typeof(Text));
        select.PanelLevels = Enumerable.Range(1, 5).Select(page => Add(s, "PanelLevels" + page, typeof(CanvasGroup))).ToArray();
        Button(s, "ButtonLast_en", select, "OnClickLast");
        Button(s, "ButtonLast_ja", select, "OnClickLast");
        var edit = Add(s, "PanelEdit");
        Button(edit.transform, "ButtonClose", select, "OnClickClose");
        edit.SetActive(false);
        select.ButtonLevelPrefab = Prefab("ButtonLevel", typeof(ButtonLevelAndReset), "OnClickLevel", "Number", "Score", "Clear", "Pause").GetComponent<Button>();
        select.ButtonResetPrefab = Prefab("ButtonReset", typeof(ButtonLevelAndReset), "OnClickReset").GetComponent<Button>();

        var game = Panel<GameManager>(canvas, "PanelGame", 2800);
        var g = game.transform;
        Add(g, "ImageBackground", typeof(Image));
        Add(g, "TextLevel", typeof(Text));
        Add(g, "ImageClear", typeof(Image));
        Add(g, "TextScore", typeof(Text));
        Add(g, "TextTime", typeof(Text));
        Add(g, "PanelPai");
        Add(Button(g, "ButtonHint", game, "OnClickHint").transform, "TextHint", typeof(Text));
        Add(Button(g, "ButtonUndo", game, "OnClickUndo").transform, "TextUndo", typeof(Text));
        Button(g, "ButtonPause", game, "OnClickPause");
        var impasse = Add(g, "ImageImpasse", typeof(Image)).transform;
        Add(impasse, "ImageImpasse_en", typeof(Image));
        Add(impasse, "ImageImpasse_ja", typeof(Image));
        Button(impasse, "ButtonGiveup", game, "OnClickGiveup");
        var pause = Add(g, "PanelPause", typeof(Image));
        // A second ButtonPause with the same handler. For a GameManager field of that name, Wire
        // takes the one directly under PanelGame, which comes before PanelPause in tree order.
        Button(pause.transform, "ButtonPause", game, "OnClickPause");
        Button(pause.transform, "ButtonRetry_en", game, "OnClickRetry");
        Button(pause.transform, "ButtonRetry_ja", game, "OnClickRetry");
        Button(pause.transform, "ButtonBack", game, "OnClickBack");
        pause.SetActive(false);
        // Makes one prefab per PaiCodes entry in its order, 42 in all: PaiPrefabs[0] is
        // ImagePai110, then come 120 to 190, 210 to 290, 310 to 390, 410 to 470 and 510 to 540,
        // and PaiPrefabs[41] is ImagePai640.
        game.PaiPrefabs = PaiCodes.Select(code => Prefab("ImagePai" + code, typeof(PaiController), null, "Image", "Select", "Hint").GetComponent<Image>()).ToArray();

        var result = Panel<ResultManager>(canvas, "PanelResult", 4200);
        var r = result.transform;
        Add(r, "ImageResult_en", typeof(Image));
        Add(r, "ImageResult_ja", typeof(Image));
        Add(r, "TextLevel", typeof(Text));
        Add(r, "ImageCleared", typeof(Image));
        Add(r, "ImageFailed", typeof(Image));
        Add(r, "TextScore", typeof(Text));
        Add(r, "ImageBest", typeof(Image));
        Add(r, "Particle1", typeof(ParticleSystem));
        Add(r, "Particle2", typeof(ParticleSystem));
        Button(r, "ButtonRestart", result, "OnClickRestart");
        Button(r, "ButtonNext_en", result, "OnClickNext");
        Button(r, "ButtonNext_ja", result, "OnClickNext");
        Button(r, "ButtonSelect_en", result, "OnClickSelect");
        Button(r, "ButtonSelect_ja", result, "OnClickSelect");
        var ending = Add(r, "PanelEnding", typeof(Image));
        foreach (var name in new[] { "ImageLogo", "ImageThankyou", "ImageApp1", "ImageApp2" })
            Add(ending.transform, name, typeof(Image));
        Button(ending.transform, "ButtonApp", result, "OnClickApp");
        Add(ending.transform, "TextApp", typeof(Text));
        Button(ending.transform, "ButtonClose", result, "OnClickClose");
        ending.SetActive(false);

        project.Panels = new MonoBehaviour[] { title, select, game, result }.Select(m => m.gameObject).ToArray();
        // Wire runs last because a field may name any object in the scene; the list includes
        // scripts on inactive objects as well.
        foreach (var script in Player.SceneObjects().SelectMany(o => o.GetComponents<MonoBehaviour>()))
            Wire(script);
    }

    // Fills each empty public field with the object of the field's name: in the script's own panel
    // first, else anywhere in the scene.
    static void Wire(MonoBehaviour script)
    {
        // A field that already holds a value is skipped. So value-type fields, which never read as
        // null, keep their values, and so do references set earlier in Build, such as PanelLevels,
        // Panels and the creator's settings.
        foreach (var field in script.GetType().GetFields().Where(f => f.GetValue(script) == null))
        {
            // Tree lists the script's own object and then its descendants, so GameManager's
            // TextLevel is PanelGame/TextLevel, not PanelResult/TextLevel. A name not found there
            // falls back to the first match in the whole scene.
            var named = Player.Tree(script.gameObject).Concat(Player.SceneObjects()).FirstOrDefault(o => o.name == field.Name);
            // With no match the field stays null. A Component field gets the named object's
            // component of that type, which is null when it has none, and fields of other types,
            // such as arrays, are left alone.
            if (named != null && field.FieldType == typeof(GameObject))
                field.SetValue(script, named);
            else if (named != null && typeof(Component).IsAssignableFrom(field.FieldType))
                field.SetValue(script, named.GetComponent(field.FieldType));
        }
    }
}
