// Stand-in for PlayMaker actions (HutongGames.PlayMaker.Actions): heals on the owner's enemy, and the boss title.
using System.Runtime.CompilerServices;

namespace HutongGames.PlayMaker.Actions;

public class AddHP : FsmStateAction {
    public int amount = 1;

    public override void OnEnter() {
        var hm = Owner ? Owner.GetComponentInParent<HealthManager>() : null;
        if (hm) hm.hp += amount;
    }
}

public class SetHP : FsmStateAction { }

public class DisplayBossTitle : FsmStateAction {
    public FsmString bossTitle;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnEnter() { }
}
