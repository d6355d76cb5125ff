// The host's part: what BepInEx and the running game do before and around the plug-in, built from the stand-ins.
using System.Collections.Generic;
using BepInEx;
using GlobalEnums;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using HarmonyLib;
using Stylemeter;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example;

public static class Host {
    public const float FrameTime = 1f / 60f;

    public static Plugin Plugin { get; private set; }
    public static HeroController Hero { get; private set; }
    public static PlayerData Data { get; private set; }
    public static UIManager UI { get; private set; }
    public static readonly Dictionary<string, HealthManager> Enemies = new();

    // Sets the BepInEx root, brings the game up and loads the plug-in the way BepInEx does.
    public static void Start(string bepInExRoot) {
        Paths.SetRoot(bepInExRoot);
        new GameObject("GameManager").AddComponent<GameManager>();
        UI = new GameObject("UIManager").AddComponent<UIManager>();
        var events = new GameObject("EventSystem");
        events.AddComponent<EventSystem>();
        Object.DontDestroyOnLoad(events);
        Data = new PlayerData();
        Hero = BuildHero();
        var manager = new GameObject("BepInEx_Manager");
        Object.DontDestroyOnLoad(manager);
        Plugin = manager.AddComponent<Plugin>();
    }

    public static void Frames(float seconds) {
        for (int i = 0; i < Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)); i++) PlayerLoop.RunFrame(FrameTime);
    }

    static HeroController BuildHero() {
        var go = new GameObject("Hero_Hornet");
        Object.DontDestroyOnLoad(go);
        var hero = go.AddComponent<HeroController>();
        foreach (var path in new[] { "Attacks/Slash", "Attacks/UpSlash", "Attacks/DownSlash", "Attacks/DashSlash",
                     "Attacks/WallSlash", "Attacks/ChargeSlash", "Special Attacks/Needle Throw",
                     "Special Attacks/Sphere Ball", "Special Attacks/Harpoon Damager", "Bind Effects/Bind Blast" })
            Child(go.transform, path);
        Child(go.transform, "Special Attacks/Silk Charge Damager").SetActive(false);
        Child(go.transform, "HeroBox").AddComponent<HeroBox>().gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 1.2f);
        go.AddComponent<HeroNailImbuement>();
        return hero;
    }

    // Finds or makes the object at a slash path under parent.
    public static GameObject Child(Transform parent, string path) {
        foreach (var name in path.Split('/')) {
            var next = parent.Find(name);
            if (!next) {
                next = new GameObject(name).transform;
                next.SetParent(parent, false);
            }
            parent = next;
        }
        return parent.gameObject;
    }

    // An enemy as a scene holds one: its health, its attack (a DamageHero child), its journal record and body.
    public static HealthManager Spawn(string id, string name, int hp, string species, bool large, bool flying, Vector2 at) {
        var go = new GameObject(name);
        go.transform.position = at;
        var body = go.AddComponent<Rigidbody2D>();
        body.gravityScale = flying ? 0f : 1f;
        var hm = go.AddComponent<HealthManager>();
        hm.hp = hp;
        if (large) AccessTools.Field(typeof(HealthManager), "enemySize").SetValue(hm, HealthManager.EnemySize.Large);
        if (species != null)
            AccessTools.Field(typeof(EnemyDeathEffects), "journalRecord")
                .SetValue(go.AddComponent<EnemyDeathEffects>(), new EnemyJournalRecord(species));
        var attack = Child(go.transform, "Attack");
        attack.AddComponent<DamageHero>();
        attack.AddComponent<BoxCollider2D>().size = Vector2.one;
        // Its behaviour (states for `state`: Idle, Stun, Sing, Bind, a channel into Heal, which adds hp), and the
        // stun control that makes it stunnable.
        var control = go.AddComponent<PlayMakerFSM>();
        control.FsmName = "Control";
        control.FsmStates = new[] {
            new FsmState { Name = "Idle" }, new FsmState { Name = "Stun" }, new FsmState { Name = "Sing" },
            new FsmState { Name = "Bind", Transitions = new[] { new FsmTransition { ToState = "Heal" } } },
            new FsmState { Name = "Heal", Actions = new FsmStateAction[] { new AddHP { amount = 10 } } },
        };
        control.SetState("Idle");
        var stun = go.AddComponent<PlayMakerFSM>();
        stun.FsmName = "Stun Control";
        AccessTools.Field(typeof(HealthManager), "stunControlFsm").SetValue(hm, stun);
        return Enemies[id] = hm;
    }

    // The enemy's behaviour enters a state.
    public static void State(HealthManager enemy, string state) =>
        System.Array.Find(enemy.GetComponents<PlayMakerFSM>(), f => f.FsmName == "Control").SetState(state);

    public static DamageHero AttackOf(HealthManager enemy) => enemy.GetComponentInChildren<DamageHero>(true);

    // The boss's title card: a DisplayBossTitle on the boss's own state machine, entered.
    public static void Title(HealthManager boss, string key) {
        var fsm = boss.gameObject.AddComponent<PlayMakerFSM>();
        fsm.FsmName = "Title";
        fsm.FsmStates = new[] { new FsmState { Name = "Title", Actions = new FsmStateAction[] { new DisplayBossTitle { bossTitle = key } } } };
        fsm.SetState("Title");
    }

    // A hero hit as the game makes it: the attack object (or the tool's thrown copy) as Source, with its tool.
    public static HitInstance HeroHit(string source, int damage) {
        var hit = new HitInstance { DamageDealt = damage, IsHeroDamage = true, AttackType = AttackTypes.Nail };
        if (source.StartsWith("tool:")) {
            var tool = ToolItemManager.GetToolByName(source[5..]);
            var thrown = tool && tool.Usage.ThrowPrefab ? GameObject.Find(tool.Usage.ThrowPrefab.name + "(Clone)") : null;
            hit.RepresentingTool = tool;
            hit.Source = thrown ? thrown : Hero.gameObject;
            hit.AttackType = AttackTypes.Generic;
        } else {
            hit.Source = Child(Hero.transform, source);
            hit.IsNailDamage = source.StartsWith("Attacks/");
            hit.Direction = source.Contains("Up") ? 90f : source.Contains("Down") ? 270f : 0f;
        }
        return hit;
    }

    public static HazardType Hazard(string name) => name == null ? HazardType.ENEMY : System.Enum.Parse<HazardType>(name, true);
}
