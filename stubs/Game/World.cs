// Stand-in for the game's world parts the mod hooks or reads: arenas, game events, tinks, the needle's element, song, HUD visibility, slashes and the hurtbox.
using System.Runtime.CompilerServices;
using UnityEngine;

public class BattleScene : MonoBehaviour {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartBattle() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BattleCompleted() { }
}

public static class EventRegister {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SendEvent(string eventName, GameObject target) { }
}

public class TinkEffect : MonoBehaviour {
    // Stands in for the game: the hit glances off.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hit(HitInstance damageInstance) { }
}

public class HeroNailImbuement : MonoBehaviour {
    public NailElements CurrentElement { get; private set; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetElement(NailElements element) {
        CurrentElement = element;
    }
}

public static class HeroPerformanceRegion {
    // A Needolin song is playing.
    public static bool IsPerforming;
}

public static class HudCanvas {
    public static bool IsVisible = true;
}

public static class HudGlobalHide {
    public static bool IsHidden;
}

public class NailSlash : MonoBehaviour { }

public class HeroBox : MonoBehaviour { }
