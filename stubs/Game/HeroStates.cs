// Stand-in for the game's hero state flags (HeroController.cState) and crest states (rage, reaper, Hunter combo).
public class HeroStates {
    public bool onGround = true, dashing, dead, downAttacking, invulnerable, nailCharging;
    public bool parrying, parryAttack, transitioning, wallClinging, wallScrambling, wallSliding;
    // An evade under way: a parry check that meets an attack then clashes it (HeroController.CheckParry).
    public bool evading;
}

public class WarriorCrestState {
    public bool IsInRageMode;
}

public class ReaperCrestState {
    public bool IsInReaperMode;
}

public class HunterCrestState {
    public int CurrentMeterHits;
    public bool IsComboMeterAboveExtra;
}
