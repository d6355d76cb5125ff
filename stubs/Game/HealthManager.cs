// Stand-in for the game's HealthManager: an enemy's hp, guard and death, with the hit, damage-tick, death and theft rules the mod observes.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class HealthManager : MonoBehaviour {
    public enum EnemySize { Small, Large }

    public bool IsInvincible;
    // 0: guarded on every side; n: guarded only against hits travelling in cardinal n - 1 (1 right, 2 up, 3 left, 4 down).
    public int InvincibleFromDirection;
    public string EnemyType = "Regular";

    // Read by the mod by name (set enemySize and stunControlFsm by reflection).
    int initHp = 10;
    EnemySize enemySize;
    PlayMakerFSM stunControlFsm;

    int current = 10;
    bool begun, isDead;

    // Until the game starts the enemy (Start, or the first damage), its full hp (initHp) follows hp.
    public int hp {
        get => current;
        set {
            current = value;
            if (!begun) initHp = value;
        }
    }

    void Start() => begun = true;

    public bool GetIsDead() => isDead;

    public static IEnumerable<HealthManager> EnumerateActiveEnemies() {
        foreach (var hm in FindObjectsByType<HealthManager>(FindObjectsSortMode.None))
            if (hm && hm.isActiveAndEnabled && !hm.isDead) yield return hm;
    }

    // Stands in for the game: an invincible enemy blocks unless the hit pierces (flag 4) or comes from an unguarded side.
    public bool IsBlockingByDirection(int cardinalDirection, AttackTypes attackType, SpecialTypes specialType) {
        if (!IsInvincible || (specialType & SpecialTypes.Piercer) != 0) return false;
        return InvincibleFromDirection == 0 || InvincibleFromDirection - 1 == cardinalDirection;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hit(HitInstance hitInstance) {
        // Stands in for the game: a hit that is not blocked lowers hp by its damage.
        if (isDead) return;
        int side = DirectionUtils.GetCardinalDirection(hitInstance.GetActualDirection(transform));
        if (IsBlockingByDirection(side, hitInstance.AttackType, hitInstance.SpecialType)) return;
        Lower(hitInstance.DamageDealt, hitInstance.Direction, hitInstance.AttackType, hitInstance.NailElement, hitInstance.Source);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ApplyTagDamage(DamageTag.DamageTagInstance damageTagInstance) {
        // Stands in for the game: a damage tag's tick lowers hp by its amount.
        if (isDead || damageTagInstance == null) return;
        Lower(damageTagInstance.amount, null, AttackTypes.Generic, damageTagInstance.nailElements, null);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ApplyExtraDamage(HitInstance hitInstance) {
        // Stands in for the game: extra damage riding on a hit lowers hp, never blocked.
        if (isDead) return;
        Lower(hitInstance.DamageDealt, hitInstance.Direction, hitInstance.AttackType, hitInstance.NailElement, hitInstance.Source);
    }

    // Stands in for the game: an overkill takes hp below zero (the mod reads the whole damage from it), and at zero
    // or below Die is called from inside the damaging call.
    void Lower(int damage, float? direction, AttackTypes attackType, NailElements nailElement, GameObject source) {
        begun = true;
        current -= Math.Max(0, damage);
        if (current <= 0) Die(direction, attackType, nailElement, source, false, 1f, false, false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Die(float? attackDirection, AttackTypes attackType, NailElements nailElement, GameObject attacker,
        bool ignoreEvasion, float corpseFling, bool skipCorpse, bool skipDrops) {
        // Stands in for the game: the enemy counts as dead once Die has run.
        isDead = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StealCurrency(int stolenGeo, int flingGeo) {
        // Stands in for the game: the stolen rosaries go into her purse; the flung ones are left, no pickups are modelled.
        if (PlayerData.instance != null) PlayerData.instance.geo += stolenGeo;
    }
}
