// Stand-in for PlayMaker's FsmState, FsmStateAction, FsmTransition and FsmString (HutongGames.PlayMaker).
using UnityEngine;

namespace HutongGames.PlayMaker;

public class FsmState {
    public string Name;
    public FsmStateAction[] Actions = new FsmStateAction[0];
    public FsmTransition[] Transitions = new FsmTransition[0];
}

public class FsmStateAction {
    // The GameObject of the machine running this action.
    public GameObject Owner { get; set; }

    public virtual void OnEnter() { }
}

public class FsmTransition {
    public string ToState;
}

public class FsmString {
    public string Value;

    public static implicit operator FsmString(string value) => new FsmString { Value = value };
}
