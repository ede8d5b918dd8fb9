using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity's part, and no more: the objects that live across scenes, a builder for each scene the game loads, the
/// frame loop, and the commands a player types (a button wired in the scene, a field the UI sets, time passing,
/// the screen's texts).
/// </summary>
public static class Start
{
    /// <summary>The scripts that live across scenes, in the order the scene would wake them.</summary>
    static readonly Type[] kept =
    {
        typeof(GetSprites), typeof(DateFile), typeof(SaveDateFile), typeof(Loading), typeof(YesOrNoWindow),
        typeof(OnClick), typeof(TipsWindow), typeof(SystemSetting), typeof(Teaching),
    };
    /// <summary>The menu scene (LoadingScene(1, ...)).</summary>
    static readonly Type[] menu = { typeof(MainMenu), typeof(NewGame) };
    /// <summary>The world scene (LoadingScene(3, ...)), which BattleSystem.4.cs loads as "Main".</summary>
    static readonly Type[] world =
    {
        typeof(WorldMapSystem), typeof(UIDate), typeof(UIMove), typeof(WindowManage), typeof(MassageWindow),
        typeof(GetItemWindow), typeof(GetActorWindow), typeof(MissionSystem), typeof(HomeSystem), typeof(ActorMenu),
        typeof(ActorScore), typeof(AgeChanage), typeof(PeopleLifeAI), typeof(BattleSystem), typeof(BattleVaule),
        typeof(StartBattle), typeof(SkillBattleSystem), typeof(SelectDate), typeof(MessageIcon), typeof(GUIManager),
        typeof(StorySystem), typeof(ShopSystem), typeof(BookShopSystem), typeof(MakeSystem), typeof(ReadBook),
        typeof(StudyWindow), typeof(Warehouse), typeof(QuquBox), typeof(GetQuquWindow), typeof(QuquBattleSystem),
        typeof(OnToggle), typeof(ResManager),
    };

    /// <summary>How many elements the scene wires into an array where the code counts on that number (the texts a
    /// data row fills part by part, the five places of a team); every other wired array keeps the stand-in's number.</summary>
    static readonly Dictionary<string, int> counts = new Dictionary<string, int>
    {
        { "SystemSetting.windowText", 9 }, { "MainMenu.buttonText", 6 },
        { "NewGame.faceColorToggle1", 10 }, { "NewGame.faceColorToggle2", 10 }, { "NewGame.faceColorToggle3", 10 },
        { "NewGame.faceColorToggle4", 10 }, { "NewGame.faceColorToggle5", 10 }, { "NewGame.faceColorToggle6", 10 },
        { "NewGame.faceColorToggle7", 10 }, { "NewGame.faceColorToggle8", 10 }, { "NewGame.toggleNameText", 6 },
        { "NewGame.nameText", 8 }, { "NewGame.goodnessNameText", 5 }, { "NewGame.mapPlaceText", 15 },
        { "NewGame.mapGongText", 15 }, { "NewGame.allHomeTypText", 3 },
        { "WorldMapSystem.mapPlaceText", 15 }, { "WorldMapSystem.mapGongText", 15 },
        { "UIDate.topResourcesName", 7 }, { "UIDate.placeResources", 6 }, { "UIDate.resourceBars", 8 },
        { "HomeSystem.uiTitles", 4 }, { "HomeSystem.pageNameText", 10 },
        { "ActorMenu.titleNameText", 7 }, { "ActorMenu.resourceName", 7 }, { "ActorMenu.teamListToggle1Name", 3 },
        { "ActorMenu.teamListToggle2Name", 3 }, { "ActorMenu.teamListToggle3Name", 4 },
        { "ActorScore.scoreBootyName", 3 }, { "ActorScore.getImageName", 3 }, { "ActorScore.getImageMassage", 3 },
        { "ActorScore.uiText", 5 }, { "StorySystem.uiNameText", 5 }, { "ShopSystem.shopUiText", 5 },
        { "BookShopSystem.shopUiText", 5 }, { "MakeSystem.uiTitle", 4 }, { "ReadBook.pageNameText", 10 },
        { "StudyWindow.uiTitles", 4 },
        { "StartBattle.firstLevelUse1", 4 }, { "StartBattle.firstLevelUse2", 4 },
        { "StartBattle.firstBattleTyp1", 4 }, { "StartBattle.firstBattleTyp2", 4 },
        { "BattleSystem.battleEndName", 4 }, { "BattleSystem.actorPoisonTrunText", 2 }, { "BattleSystem.enemyPoisonTrunText", 2 },
        { "BattleSystem.actorPoisonIcon", 2 }, { "BattleSystem.enemyPoisonIcon", 2 },
        { "BattleSystem.actorMaxSpText", 4 }, { "BattleSystem.enemyMaxSpText", 4 },
        { "BattleSystem.actorActorFace", 5 }, { "BattleSystem.enemyActorFace", 5 }, { "BattleSystem.teamActors", 5 },
        { "BattleSystem.teamEnemys", 5 }, { "BattleSystem.teamActorName", 5 }, { "BattleSystem.teamEnemyName", 5 },
        { "BattleSystem.teamActorAttackStarHolder", 5 }, { "BattleSystem.teamActorDefStarHolder", 5 },
        { "BattleSystem.teamEnemyAttackStarHolder", 5 }, { "BattleSystem.teamEnemyDefStarHolder", 5 },
        { "BattleSystem.teamActorHpBar", 5 }, { "BattleSystem.teamActorSpBar", 5 }, { "BattleSystem.teamEnemyHpBar", 5 },
        { "BattleSystem.teamEnemySpBar", 5 }, { "BattleSystem.teamActorActionIcon", 5 }, { "BattleSystem.teamEnemyActionIcon", 5 },
        { "BattleSystem.teamActorActionCdMask", 5 }, { "BattleSystem.teamEnemyActionCDMask", 5 },
        { "BattleSystem.actorDamagePart", 7 }, { "BattleSystem.otherActorDamagePart", 7 }, { "BattleSystem.enemyDamagePart", 7 },
        { "BattleSystem.otherEnemyDamagePart", 7 }, { "BattleSystem.actorQiDamagePart", 7 }, { "BattleSystem.otherActorQiDamagePart", 7 },
        { "BattleSystem.enemyQiDamagePart", 7 }, { "BattleSystem.otherEnemyQiDamagePart", 7 },
    };

    /// <summary>What else the scene sets on its objects that the code counts on: slider ranges, objects it holds
    /// hidden until the code shows them.</summary>
    static readonly Dictionary<Type, Action<Component>> wiring = new Dictionary<Type, Action<Component>>
    {
        { typeof(YesOrNoWindow), c => ((YesOrNoWindow)c).getItemWindowMask.SetActive(false) },
        { typeof(SystemSetting), c => { Range(((SystemSetting)c).BGMVolumeSlider, 0, 10); Range(((SystemSetting)c).SEVolumeSlider, 0, 10); } },
        { typeof(NewGame), c => { Range(((NewGame)c).ageSlider, 14, 60); Range(((NewGame)c).birthdaySlider, 1, 24); } },
        { typeof(SkillBattleSystem), c => SkillBattleWindow((SkillBattleSystem)c) },
        { typeof(BattleSystem), c => BattleWindow((BattleSystem)c) },
    };
    /// <summary>The battle window's gongfa mask is an image; its end window's close button shows once the end is shown.</summary>
    static void BattleWindow(BattleSystem b)
    {
        b.useGongFaMask = b.transform.Find("useGongFaMask").gameObject.AddComponent<Image>();
        b.closeBattleEndWindowButton.gameObject.SetActive(false);
    }
    /// <summary>The contest's question power runs 0..1000; each skill kind's icon holds its masks and its name (the
    /// kind is read from the icon's name); the close button sits hidden in the end window.</summary>
    static void SkillBattleWindow(SkillBattleSystem s)
    {
        Range(s.questionPowerSlider, 0, 1000);
        s.closeBattleButton.transform.SetParent(s.battleEndWindow.transform, false);
        s.closeBattleButton.SetActive(false);
        for (int i = 0; i < s.skillTypIcons.Length; i++)
        {
            s.skillMaskIcons[i].transform.SetParent(s.skillTypIcons[i].transform, false);
            s.skillShowMaskIcons[i].transform.SetParent(s.skillTypIcons[i].transform, false);
            s.skillTypName[i].transform.SetParent(s.skillTypIcons[i].transform, false);
        }
    }
    static void Range(Slider slider, float min, float max)
    {
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = true;
    }

    /// <summary>Starts the game as its first scene would: a fresh engine, the kept objects, the scenes registered,
    /// then the menu scene loaded through Loading (which reads the base data on the way).</summary>
    public static void Boot()
    {
        Engine.Reset();
        SceneManager.Register(1, "Menu", () => Build(menu));
        SceneManager.Register(3, "Main", () => Build(world));
        foreach (GameObject go in Build(kept)) UnityEngine.Object.DontDestroyOnLoad(go);
        Engine.Frame();
        Loading.instance.LoadingScene(1, 0);
        Engine.Frame();
    }

    static List<GameObject> Build(Type[] scripts)
    {
        List<GameObject> made = new List<GameObject>();
        foreach (Type t in scripts)
        {
            GameObject go = Placeholders.Blank(t.Name);
            go.SetActive(false);
            Component script = go.AddComponent(t);
            Count(script);
            if (wiring.TryGetValue(t, out Action<Component> wire)) wire(script);
            made.Add(go);
        }
        foreach (GameObject go in made) go.SetActive(true);
        return made;
    }

    /// <summary>Cuts the wired arrays the scene holds fewer of down to the scene's number, before the script wakes.</summary>
    static void Count(Component script)
    {
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!counts.TryGetValue(script.GetType().Name + "." + f.Name, out int n) || !(f.GetValue(script) is Array all)) continue;
            Array kept = Array.CreateInstance(f.FieldType.GetElementType(), n);
            Array.Copy(all, kept, n);
            for (int i = n; i < all.Length; i++)
            {
                UnityEngine.Object extra = (UnityEngine.Object)all.GetValue(i);
                UnityEngine.Object.DestroyImmediate(extra is Component c ? c.gameObject : extra);
            }
            f.SetValue(script, kept);
        }
    }

    /// <summary>Carries out one typed line and runs a frame after it, as a click happens within a frame.</summary>
    public static void Execute(string line, TextWriter output)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        try
        {
            if (line == "show") { Show(output); return; }
            if (line.StartsWith("wait ")) { Engine.Run(float.Parse(line.Substring(5))); return; }
            int eq = line.IndexOf(" = ", StringComparison.Ordinal);
            if (eq > 0) Set(line.Substring(0, eq).Trim(), line.Substring(eq + 3).Trim());
            else Call(line);
        }
        catch (Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
        }
        Engine.Frame();
    }

    /// <summary>The texts of the active Text components, as the screen shows them (without their colour tags).</summary>
    public static void Show(TextWriter output)
    {
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            string text = Regex.Replace(t.text ?? "", "<[^>]+>", "").Trim();
            if (text.Length > 0) output.WriteLine(PathOf(t.transform) + ": " + text.Replace("\n", " / "));
        }
    }
    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    static void Call(string line)
    {
        List<string> words = Words(line);
        string path = words[0];
        int dot = path.LastIndexOf('.');
        if (dot < 0) throw new ArgumentException("unknown command: " + line);
        object target = Resolve(path.Substring(0, dot), out Type type);
        string name = path.Substring(dot + 1);
        List<string> args = words.Skip(1).ToList();
        MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(x => x.Name == name && x.GetParameters().Length >= args.Count
                && x.GetParameters().Skip(args.Count).All(p => p.HasDefaultValue))
            .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
        if (m == null) throw new MissingMethodException(type.Name + " has no public method " + name + " taking " + args.Count + " argument(s)");
        ParameterInfo[] ps = m.GetParameters();
        object[] values = ps.Select((p, i) => i < args.Count ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        object result = m.Invoke(m.IsStatic ? null : target, values);
        if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
    }

    static void Set(string path, string value)
    {
        int dot = path.LastIndexOf('.');
        object target = Resolve(path.Substring(0, dot), out Type type);
        string name = path.Substring(dot + 1);
        Match indexed = Regex.Match(name, @"^(\w+)\[(\d+)\]$");
        if (indexed.Success)
        {
            IList list = (IList)Member(target, type, indexed.Groups[1].Value, out Type listType);
            Type element = listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
            list[int.Parse(indexed.Groups[2].Value)] = Convert(value, element);
            return;
        }
        FieldInfo f = type.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
        if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
        PropertyInfo p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
        if (p == null || !p.CanWrite) throw new MissingMemberException(type.Name + " has no public field " + name);
        p.SetValue(target, Convert(value, p.PropertyType));
    }

    /// <summary>"Type.a.b[2]": the live object of the type (its instance, or the one live object), then each member.</summary>
    static object Resolve(string path, out Type type)
    {
        string[] parts = path.Split('.');
        type = FindType(parts[0]);
        object current = Live(type);
        foreach (string part in parts.Skip(1))
        {
            Match indexed = Regex.Match(part, @"^(\w+)\[(\d+)\]$");
            current = Member(current, type, indexed.Success ? indexed.Groups[1].Value : part, out type);
            if (indexed.Success)
            {
                current = ((IList)current)[int.Parse(indexed.Groups[2].Value)];
                type = current.GetType();
            }
            if (current == null) throw new NullReferenceException(part + " is null");
            type = current.GetType();
        }
        return current;
    }

    static object Member(object target, Type type, string name, out Type memberType)
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        FieldInfo f = type.GetField(name, flags);
        if (f != null) { memberType = f.FieldType; return f.GetValue(target); }
        PropertyInfo p = type.GetProperty(name, flags);
        if (p != null) { memberType = p.PropertyType; return p.GetValue(target); }
        throw new MissingMemberException(type.Name + " has no public member " + name);
    }

    static Type FindType(string name)
    {
        foreach (Assembly a in new[] { typeof(DateFile).Assembly, typeof(GameObject).Assembly })
        {
            Type t = a.GetTypes().FirstOrDefault(x => x.Name == name && x.IsPublic);
            if (t != null) return t;
        }
        throw new ArgumentException("unknown type: " + name);
    }

    static object Live(Type type)
    {
        foreach (string n in new[] { "instance", "Instance" })
        {
            FieldInfo f = type.GetField(n, BindingFlags.Public | BindingFlags.Static);
            if (f != null && f.GetValue(null) is UnityEngine.Object o && o) return o;
        }
        if (!typeof(Component).IsAssignableFrom(type)) return null;
        Component[] live = UnityEngine.Object.FindObjectsOfType<Component>().Where(type.IsInstanceOfType).ToArray();
        if (live.Length == 1) return live[0];
        if (live.Length == 0) throw new InvalidOperationException("no live " + type.Name);
        throw new InvalidOperationException(live.Length + " live objects of type " + type.Name);
    }

    static object Convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        if (type.IsEnum) return Enum.Parse(type, value);
        if (type == typeof(bool)) return bool.Parse(value);
        return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    static List<string> Words(string line)
    {
        return Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>()
            .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
    }
}
