// Stand-in for Unity's UnityAction delegates and UnityEvent (UnityEngine.Events).
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

// Instantiate gives a copied component a fresh event: runtime listeners are not copied, as in Unity.
public abstract class UnityEventBase { }

public class UnityEvent : UnityEventBase {
    readonly List<UnityAction> calls = new();

    public void AddListener(UnityAction call) => calls.Add(call);
    public void Invoke() { foreach (var call in calls.ToArray()) call(); }
}
