// Stand-in for the game's flying tool parts: the throwing ring, the boomerang claws and a deflectable fireball.
using System.Runtime.CompilerServices;
using UnityEngine;

public class ToolRing : MonoBehaviour {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnable() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnCollisionEnter2D(Collision2D collision) { }
}

public class ToolBoomerang : MonoBehaviour {
    enum State { Translating, Body }

    // Read by the mod by name (set by reflection).
    State currentState;
    float elapsedTime, flyOutCurveDuration = 1f, flyOutReturnPoint = 0.5f;
    bool wasNailHit;

    // Stands in for the game: the claw flies its curve in time; past the return point it is on its way home.
    void Update() {
        if (currentState == State.Translating) elapsedTime += Time.deltaTime;
    }
}

public class FireballProjectile : MonoBehaviour {
    // Set by reflection: the needle hit it back.
    bool wasHit;
}
