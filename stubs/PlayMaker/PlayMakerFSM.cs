// Stand-in for PlayMaker's PlayMakerFSM: a named state machine on a GameObject with its states and active state.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour {
    public string FsmName = "FSM";
    public FsmState[] FsmStates = new FsmState[0];

    public string ActiveStateName { get; private set; }

    // For the host: enters the named state and runs its actions' OnEnter.
    public void SetState(string stateName) {
        ActiveStateName = stateName;
        foreach (FsmState state in FsmStates) {
            if (state.Name != stateName) continue;
            foreach (FsmStateAction action in state.Actions) {
                action.Owner = gameObject;
                action.OnEnter();
            }
        }
    }
}
