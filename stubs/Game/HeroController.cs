// Stand-in for the game's HeroController: the hero's flags, crest states and data, her moves, and the damage, silk, parry and tool rules the mod observes.
using System;
using System.Runtime.CompilerServices;
using GlobalEnums;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class HeroController : MonoBehaviour {
    public struct DamageInfo {
        public HazardType hazardType;

        public DamageInfo(HazardType hazardType) { this.hazardType = hazardType; }
    }

    public static HeroController instance;

    public HeroStates cState = new HeroStates();
    public PlayerData playerData;
    public Rigidbody2D Body;
    public WarriorCrestState WarriorState = new WarriorCrestState();
    public ReaperCrestState ReaperState = new ReaperCrestState();
    public HunterCrestState HunterUpgState = new HunterCrestState();
    public PlayMakerFSM spellControl;
    public bool controlReqlinquished, dashingDown;
    // A bell bind is up: WillDoBellBindHit answers yes and TakeDamage is blocked.
    public bool bellBindActive;
    // Set by SilkTaunted, used up by SilkTauntEffectConsume.
    public bool silkTauntReady;

    // Read by the mod by name (set them by reflection).
    ToolItem willThrowTool;
    bool evadingDidClash;
    int luckyDiceShieldedHits;
    NailSlash _slashComponent;
    float nailChargeTimer;

    PlayerData Data => playerData ?? PlayerData.instance;

    void Awake() {
        instance = this;
        Body = GetComponent<Rigidbody2D>();
        playerData = PlayerData.instance;
        spellControl = gameObject.AddComponent<PlayMakerFSM>();
        spellControl.FsmName = "Spell Control";
    }

    void Update() {
        // Stands in for the game: the charge timer runs while the needle charges.
        nailChargeTimer = cState.nailCharging ? nailChargeTimer + Time.deltaTime : 0f;
    }

    public bool CanTakeDamage() => !cState.dead && !cState.invulnerable && !cState.transitioning;

    // Stands in for the game: silk rises up to the spool's size.
    public void AddSilk(int amount, bool heroEffect) {
        var pd = Data;
        if (pd != null) pd.silk = Math.Max(pd.silk, Math.Min(pd.silk + amount, pd.CurrentSilkMax));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeDamage(GameObject go, int damageAmount, HazardType hazardType) {
        var pd = Data;
        // Stands in for the game: no damage while she cannot take it or while a bell bind takes the hit.
        if (pd == null || damageAmount <= 0 || !CanTakeDamage() || WillDoBellBindHit(false)) return;
        // Stands in for the game: a lucky-dice shield left takes the hit instead of her health.
        if (luckyDiceShieldedHits > 0) {
            luckyDiceShieldedHits--;
            return;
        }
        pd.TakeHealth(damageAmount, true, true);
        if (pd.health <= 0) cState.dead = true;
        SendHeroDamagedEvent(new DamageInfo(hazardType));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SendHeroDamagedEvent(DamageInfo damageInfo) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool WillDoBellBindHit(bool sendEvent) => bellBindActive;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Attack(AttackDirection attackDir) {
        // Stands in for the game: the attack swings the slash of its direction.
        cState.downAttacking = attackDir == AttackDirection.downward;
        string slash = attackDir == AttackDirection.upward ? "UpSlash"
            : attackDir == AttackDirection.downward ? "DownSlash" : "Slash";
        Transform t = transform.Find("Attacks/" + slash);
        if (!t) return;
        _slashComponent = t.GetComponent<NailSlash>();
        if (!_slashComponent) _slashComponent = t.gameObject.AddComponent<NailSlash>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DownspikeBounce() => Bounce(12f);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DownspikeBounceShort() => Bounce(8f);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DownspikeBounceSlightlyShort() => Bounce(10f);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShroomBounce() => Bounce(20f);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BounceHigh() => Bounce(24f);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoWallJump() {
        cState.wallSliding = cState.wallClinging = cState.wallScrambling = false;
        Bounce(14f);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoDoubleJump() => Bounce(14f);

    // Stands in for the game: a bounce or jump sends her up, off the ground.
    void Bounce(float speed) {
        cState.onGround = false;
        if (Body) Body.linearVelocity = new Vector2(Body.linearVelocity.x, speed);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HeroDash(bool down) {
        // Stands in for the game: a dash starts (a new evade); held down in the air it is a down dash.
        cState.dashing = true;
        dashingDown = down && !cState.onGround;
        evadingDidClash = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SilkTaunted() {
        silkTauntReady = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool SilkTauntEffectConsume() {
        bool ready = silkTauntReady;
        silkTauntReady = false;
        return ready;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BindCompleted() {
        // Stands in for the game: a bind mends three masks.
        var pd = Data;
        if (pd != null) pd.health = Math.Max(pd.health, Math.Min(pd.health + 3, pd.maxHealth));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ThrowTool(bool isAutoThrow) {
        ToolItem tool = willThrowTool;
        var pd = Data;
        if (!tool) return;
        // Stands in for the game: a skill spends silk, any other tool a charge; without them nothing is thrown.
        if (tool.Type == ToolItemType.Skill) {
            if (pd == null || pd.silk < pd.SilkSkillCost) return;
            pd.silk -= pd.SilkSkillCost;
        } else {
            if (tool.SavedData.AmountLeft <= 0) return;
            tool.SavedData.AmountLeft--;
        }
        GameObject prefab = tool.Usage.ThrowPrefab;
        if (!prefab) return;
        GameObject thrown = Instantiate(prefab);
        thrown.transform.position = transform.position;
        thrown.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CheckParry(DamageHero damageHero) {
        // Stands in for the game: an evade that meets an attack clashes it.
        if (cState.evading) evadingDidClash = true;
        // Stands in for the game: a parry that meets an attack ends into its counter window.
        if (!cState.parrying) return;
        cState.parrying = false;
        cState.parryAttack = true;
    }
}
