// Stand-in for the game's enemy parts the mod reads: the hero-damaging attack, movers and their facing, black thread, death effects and journal records.
using System.Runtime.CompilerServices;
using GlobalEnums;
using UnityEngine;

public class DamageHero : MonoBehaviour {
    public int damageDealt = 1;
    public HazardType hazardType = HazardType.ENEMY;

    // Stands in for the game: the needle meets the attack.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void NailClash(string colliderTag) { }
}

public class Walker : MonoBehaviour {
    float rightScale = 1f;
}

public class WalkerV2 : MonoBehaviour {
    public float RightDirection = 1f;
}

public class Climber : MonoBehaviour {
    public bool IsFacingRight;
}

public class Crawler : MonoBehaviour {
    bool spriteFacesRight;
}

public class BlackThreadState : MonoBehaviour {
    public bool IsBlackThreaded;
}

public class EnemyDeathEffects : MonoBehaviour {
    // Set by reflection; its name is the enemy's species.
    EnemyJournalRecord journalRecord;
}

public class EnemyJournalRecord : UnityEngine.Object {
    public EnemyJournalRecord(string name) { this.name = name; }
}
