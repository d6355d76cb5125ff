// Stand-in for the game's hit record (HitInstance), its enums, damage tags and DirectionUtils.
using System;
using UnityEngine;

public enum AttackTypes { Nail, Generic, SpellSmall, Acid, Lava, HotSpring, Spikes, Hazard, Splatter, ThornCounter }

public enum NailElements { None, Fire, Poison }

[Flags]
public enum SpecialTypes { Acid = 1, Lava = 2, Piercer = 4 }

[Flags]
public enum DamageFlags { Shredding = 1, Spearing = 2, Searing = 4 }

// Filled by whoever strikes; Direction is in degrees (0 travels right, 90 up, 180 left, 270 down).
public struct HitInstance {
    public GameObject Source;
    public int DamageDealt;
    public float Direction;
    public AttackTypes AttackType;
    public NailElements NailElement;
    public SpecialTypes SpecialType;
    public DamageFlags ToolDamageFlags;
    public ToolItem RepresentingTool;
    public bool IsHeroDamage, IsNailDamage, CriticalHit, HunterCombo, RageHit;
    public int ZapDamageTicks;

    public float GetActualDirection(Transform target) => Direction;
}

public class DamageTag {
    public enum SpecialDamageTypes { None, Lightning }

    // One tick of a damage tag (poison, fire, lightning ...) on an enemy.
    public class DamageTagInstance {
        public int amount = 1;
        public bool isHeroDamage;
        public NailElements nailElements;
        public SpecialDamageTypes specialDamageType;
    }
}

public static class DirectionUtils {
    // Degrees to a cardinal: 0 right, 1 up, 2 left, 3 down.
    public static int GetCardinalDirection(float degrees) {
        int cardinal = (int)Math.Round(degrees / 90.0) % 4;
        return cardinal < 0 ? cardinal + 4 : cardinal;
    }
}
