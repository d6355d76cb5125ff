// Plays the game's part from a script, one command a line; `#` starts a comment. See README.md for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GlobalEnums;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example;

/// <summary>
/// Each script line becomes an array of words handed to Do, whose first word picks the command.
/// Call, Set and Parse reach any field, property or method by reflection, so a script can drive
/// members that no command covers. An exception from any step ends only the current line.
/// </summary>
public static class Script {
    /// <summary>
    /// Parsing with the invariant culture makes "2.5" mean two and a half on every machine,
    /// whatever decimal separator the system locale uses.
    /// </summary>
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    // Runs every line; a line that fails is reported and the script goes on. Returns the number of failed lines.
    public static int Run(IEnumerable<string> lines) {
        // The line number also counts blank and comment-only lines, so a reported number matches
        // the script's own line.
        int number = 0, failed = 0;
        foreach (var line in lines) {
            number++;
            // Everything after the first '#' is dropped, quoted or not. A quoted run becomes one
            // word without its quotes, so `select "Back Button"` yields the words select and Back
            // Button.
            var words = Regex.Matches(line.Split('#')[0], "\"([^\"]*)\"|(\\S+)")
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            // Lines with no words are skipped and never count as failures.
            if (words.Length == 0) continue;
            try {
                Do(words);
            } catch (Exception e) {
                failed++;
                // A method reached through reflection has its exception wrapped in a
                // TargetInvocationException, so the inner exception's message is printed. A
                // command missing a word fails here with an index-out-of-range message.
                Console.WriteLine($"line {number}: {line.Trim()}: {(e is TargetInvocationException t ? t.InnerException : e).Message}");
            }
        }
        return failed;
    }

    /// <summary>
    /// w[0] is the command and the next words are its arguments in fixed places. Flags such as
    /// crit, fire, large or lightning, and options such as species= or at=, are looked for anywhere
    /// among the words.
    /// </summary>
    static void Do(string[] w) {
        var hero = Host.Hero;
        switch (w[0]) {
            case "wait": Host.Frames(Number(w[1])); break;
            case "scene": SceneManager.LoadScene(w[1]); break;
            case "enemy":
                // The at=X,Y option places the enemy, so at=3.5,-1 gives (3.5, -1). Without it the
                // position is (2, 0).
                Host.Spawn(w[1], w[2], int.Parse(w[3]), Option(w, "species="), w.Contains("large"), w.Contains("flying"),
                    Option(w, "at=") is { } at ? new Vector2(Number(at.Split(',')[0]), Number(at.Split(',')[1])) : new Vector2(2f, 0f));
                break;
            case "title": Host.Title(Enemy(w[1]), w[2]); break;
            case "state": Host.State(Enemy(w[1]), w[2]); break;
            case "hit": {
                // Host.HeroHit(w[2], w[3]) supplies the hit. The crit, fire or poison and
                // lightning flags adjust it before it lands on the enemy named by w[1].
                var hit = Host.HeroHit(w[2], int.Parse(w[3]));
                hit.CriticalHit = w.Contains("crit");
                hit.NailElement = Element(w);
                if (w.Contains("lightning")) hit.ZapDamageTicks = 1;
                Enemy(w[1]).Hit(hit);
                break;
            }
            case "hurt":
                // When the third word is missing or is not a whole number, the damage is 1, so
                // `hurt e1 hazard=SPIKES` deals 1. The hazard= text goes to Host.Hazard, or null
                // goes when the option is absent.
                hero.TakeDamage(Host.AttackOf(Enemy(w[1])).gameObject, w.Length > 2 && int.TryParse(w[2], out var damage) ? damage : 1, Host.Hazard(Option(w, "hazard=")));
                break;
            case "clash": Host.AttackOf(Enemy(w[1])).NailClash("Nail Attack"); break;
            case "parry":
                // The flag is raised before CheckParry so the check runs with the hero already in
                // the parrying state.
                hero.cState.parrying = true;
                hero.CheckParry(Host.AttackOf(Enemy(w[1])));
                break;
            case "world": {
                // A hit the hero did not deal: a hazard by its attack type, or another enemy's attack.
                var hit = new HitInstance { DamageDealt = int.Parse(w[3]) };
                // A source such as enemy:e2 loses its six-character prefix, leaving the id e2, and
                // that enemy's attack object becomes the nail hit's source. Any other word is an
                // AttackTypes name, matched ignoring case.
                if (w[2].StartsWith("enemy:")) {
                    hit.AttackType = AttackTypes.Nail;
                    hit.Source = Host.AttackOf(Enemy(w[2][6..])).gameObject;
                } else hit.AttackType = Enum.Parse<AttackTypes>(w[2], true);
                Enemy(w[1]).Hit(hit);
                break;
            }
            case "tick":
                // Tag damage is marked as the hero's. Its element and lightning come from the same
                // flags that the hit command reads.
                Enemy(w[1]).ApplyTagDamage(new DamageTag.DamageTagInstance {
                    amount = int.Parse(w[2]), isHeroDamage = true,
                    nailElements = Element(w),
                    specialDamageType = w.Contains("lightning") ? DamageTag.SpecialDamageTypes.Lightning : DamageTag.SpecialDamageTypes.None,
                });
                break;
            case "throw": {
                var tool = ToolItemManager.GetToolByName(w[1]);
                // willThrowTool is non-public, so it is set by reflection before ThrowTool runs.
                // The word auto passes true to ThrowTool.
                typeof(HeroController).GetField("willThrowTool", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hero, tool);
                hero.ThrowTool(w.Contains("auto"));
                break;
            }
            case "bounce": {
                // The thrown tool meets terrain (layer 8), the wall facing the given way.
                var wall = new GameObject("Wall") { layer = 8 };
                // GameObject.Find sees only active objects. The thrown copy, named after the
                // tool's throw template with "(Clone)" appended as Instantiate names copies, must
                // therefore exist and be active.
                var thrown = GameObject.Find(ToolItemManager.GetToolByName(w[1]).Usage.ThrowPrefab.name + "(Clone)");
                // The third word becomes the contact point's x, and its y is zero.
                thrown.GetComponent<ToolRing>().OnCollisionEnter2D(new Collision2D(wall, new ContactPoint2D(new Vector2(Number(w[2]), 0f))));
                // The temporary wall is destroyed once the collision has been delivered.
                Object.Destroy(wall);
                break;
            }
            case "tink": {
                // The down slash glances off spikes.
                var spikes = GameObject.Find("Spikes") ?? new GameObject("Spikes");
                if (!spikes.GetComponent<TinkEffect>()) spikes.AddComponent<TinkEffect>();
                if (!spikes.GetComponent<DamageHero>()) spikes.AddComponent<DamageHero>().hazardType = HazardType.SPIKES;
                spikes.GetComponent<TinkEffect>().Hit(Host.HeroHit("Attacks/DownSlash", 1));
                break;
            }
            case "options": Host.UI.UIGoToOptionsMenu(); break;
            case "select": EventSystem.current.SetSelectedGameObject(Named(w[1])); break;
            case "press":
                switch (w[1]) {
                    case "submit": EventSystem.current.Submit(); break;
                    case "cancel": EventSystem.current.Cancel(); break;
                    // Any other word is a MoveDirection name matched ignoring case, so press up
                    // moves Up.
                    default: EventSystem.current.Move(Enum.Parse<MoveDirection>(w[1], true)); break;
                }
                break;
            case "click": {
                // Left or right of the middle of the row's value, or on its middle.
                var row = Named(w[1]);
                // The row's child named Value is clicked when there is one, otherwise the row
                // itself is. The cast expects a RectTransform, so a row with a plain Transform
                // fails here.
                var value = row.transform.Find("Value") as RectTransform ?? (RectTransform)row.transform;
                // Offsets are 20 units in x. A third word of left gives -20 and any other third
                // word gives +20, so `click Volume right` lands 20 units right of the middle.
                float side = w.Length > 2 ? (w[2] == "left" ? -20f : 20f) : 0f;
                EventSystem.current.Click(row, PointerEventData.InputButton.Left, Screen.PositionOf(value) + new Vector2(side, 0f));
                break;
            }
            case "scroll": EventSystem.current.Scroll(Named(w[1]), new Vector2(0f, Number(w[2]))); break;
            // Every word after the key is joined with single spaces, so a value may span several
            // words.
            case "config": Config(w[1], w[2], string.Join(" ", w.Skip(3))); break;
            // The words after the method name are its arguments, and Call converts each one with
            // Parse to the matching parameter type.
            case "call": Call(Target(w[1]), w[2], w.Skip(3).ToArray()); break;
            case "set": Set(Target(w[1]), w[2], w[3]); break;
            case "show": Screen.Show(); break;
            default: throw new ArgumentException("unknown command " + w[0]);
        }
    }

    static float Number(string text) => float.Parse(text, Invariant);

    /// <summary>
    /// Fire wins when both fire and poison are given.
    /// </summary>
    static NailElements Element(string[] words) =>
        words.Contains("fire") ? NailElements.Fire : words.Contains("poison") ? NailElements.Poison : NailElements.None;

    /// <summary>
    /// Returns the text after the prefix in the first word that starts with it, so species=Bug
    /// gives Bug. Returns null when no word starts with the prefix.
    /// </summary>
    static string Option(string[] words, string prefix) => words.FirstOrDefault(x => x.StartsWith(prefix))?[prefix.Length..];

    /// <summary>
    /// The second check is Unity's object truth test, so an enemy that has been destroyed counts as
    /// missing.
    /// </summary>
    static HealthManager Enemy(string id) =>
        Host.Enemies.TryGetValue(id, out var hm) && hm ? hm : throw new ArgumentException("no enemy " + id);

    // An object on screen by its name, else the selectable whose text reads so (the panel's rows share names).
    static GameObject Named(string name) {
        // FindObjectsOfTypeAll also returns inactive objects, so only those active in the
        // hierarchy are kept. An exact object name wins over a matching label.
        var shown = Resources.FindObjectsOfTypeAll<GameObject>().Where(go => go.activeInHierarchy).ToList();
        return shown.FirstOrDefault(go => go.name == name)
            ?? shown.FirstOrDefault(go => go.GetComponent<Selectable>() && go.GetComponentsInChildren<Text>().Any(t => t.text == name))
            ?? throw new ArgumentException("nothing on screen named " + name);
    }

    // A config manager's edit: the line in the file changes, then the file is applied.
    static void Config(string section, string key, string value) {
        var config = Host.Plugin.Config;
        var lines = File.ReadAllLines(config.ConfigFilePath).ToList();
        // at is -1 when the header line is absent, and Math.Max keeps the search start valid until
        // the check below rejects the missing section. A key line must start with the key followed
        // by " =", which is how Save writes it.
        int at = lines.IndexOf($"[{section}]");
        int line = lines.FindIndex(Math.Max(at, 0), l => l.StartsWith(key + " ="));
        if (at < 0 || line < 0) throw new ArgumentException($"no setting {section}.{key}");
        // Only the value line is replaced. The rest of the file, comments included, is written
        // back unchanged before Reload applies it.
        lines[line] = $"{key} = {value}";
        File.WriteAllLines(config.ConfigFilePath, lines);
        config.Reload();
    }

    // hero, data, ui, an enemy's id, tool:NAME, or a game type by name (its static members, or its live object).
    static object Target(string name) {
        switch (name) {
            case "hero": return Host.Hero;
            case "data": return Host.Data;
            case "ui": return Host.UI;
            case "game": return GameManager.instance;
        }
        if (Host.Enemies.TryGetValue(name, out var hm)) return hm;
        if (name.StartsWith("tool:")) return ToolItemManager.GetToolByName(name[5..]);
        // Type names are looked up in the assembly that defines HeroController, so a name includes
        // its namespace if it has one. A type that is not a Component comes back as the Type
        // itself, which Call and Set treat as a static target.
        var type = typeof(HeroController).Assembly.GetType(name) ?? throw new ArgumentException("no object " + name);
        if (!typeof(Component).IsAssignableFrom(type)) return type;
        // The first live instance of a Component type is used. When there is none, a new object of
        // that name is made to hold one.
        return Object.FindObjectsByType<Component>(FindObjectsSortMode.None).FirstOrDefault(type.IsInstanceOfType)
            ?? new GameObject(name).AddComponent(type);
    }

    /// <summary>
    /// Used in every lookup so that public, non-public, instance and static members are all found.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    static void Call(object target, string method, string[] args) {
        var type = target as Type ?? target.GetType();
        // The first method with the right name and argument count is taken. Overloads that differ
        // only in parameter types cannot be told apart.
        var info = type.GetMethods(Any).FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
        if (info == null && args.Length == 0) {
            // No such method: a field or property by that name is read and printed.
            var (field, property) = Member(type, method);
            // Static members are read with a null owner.
            var owner = target is Type ? null : target;
            Console.WriteLine($"{method} = {(field != null ? field.GetValue(owner) : property.GetValue(owner))}");
            return;
        }
        if (info == null) throw new ArgumentException($"no method {method} on {type.Name}");
        var values = info.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
        var result = info.Invoke(target is Type ? null : target, values);
        // The result is printed for non-void methods only.
        if (info.ReturnType != typeof(void)) Console.WriteLine($"{method} -> {result}");
    }

    // A dotted path: each step a field or property; struct steps are written back on the way out.
    static void Set(object target, string path, string text) {
        int dot = path.IndexOf('.');
        string name = dot < 0 ? path : path[..dot];
        var type = target as Type ?? target.GetType();
        var owner = target is Type ? null : target;
        var (field, property) = Member(type, name);
        var memberType = field?.FieldType ?? property.PropertyType;
        object value;
        if (dot < 0) value = Parse(text, memberType);
        else {
            value = field != null ? field.GetValue(owner) : property.GetValue(owner);
            Set(value, path[(dot + 1)..], text);
            // Take path a.b with text 5: this call reads a, and the recursive call sets b on it. A
            // class instance was changed in place, so the call returns here. A struct was read as
            // a boxed copy, so the code below writes it back, and without that step the change
            // would be lost.
            if (!memberType.IsValueType) return;
        }
        if (field != null) field.SetValue(owner, value);
        else property.SetValue(owner, value);
    }

    // A field by that name, else a property.
    static (FieldInfo, PropertyInfo) Member(Type type, string name) {
        // Fields are tried before properties, so a field hides a property of the same name. When
        // neither exists, an ArgumentException is thrown rather than returning a null pair.
        var field = type.GetField(name, Any);
        var property = field == null ? type.GetProperty(name, Any) : null;
        if (field == null && property == null) throw new ArgumentException($"no member {name} on {type.Name}");
        return (field, property);
    }

    static object Parse(string text, Type type) {
        // The order settles ambiguous text: enum, string, an enemy id when the enemy fits the
        // type, components, tools, GameObjects, and last Convert.ChangeType with the invariant
        // culture, so "3.5" becomes a float and "true" a bool.
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (type == typeof(string)) return text;
        if (Host.Enemies.TryGetValue(text, out var hm) && type.IsInstanceOfType(hm)) return hm;
        // An enemy's part by its id (its attack for a DamageHero), or a named object's part.
        if (typeof(Component).IsAssignableFrom(type))
            return (hm ? hm.gameObject : Named(text)).GetComponentsInChildren<Component>(true).FirstOrDefault(type.IsInstanceOfType);
        if (typeof(ToolItem).IsAssignableFrom(type)) return ToolItemManager.GetToolByName(text);
        if (typeof(GameObject).IsAssignableFrom(type)) return Named(text);
        return Convert.ChangeType(text, type, Invariant);
    }
}
