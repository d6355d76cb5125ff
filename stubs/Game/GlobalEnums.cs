// Stand-in for the game's GlobalEnums: hazard types, attack directions and main-menu states.
namespace GlobalEnums;

public enum HazardType { NON_HAZARD, ENEMY, SPIKES, EXPLOSION, TERRAIN_THORNS }

public enum AttackDirection { normal, upward, downward }

public enum MainMenuState { MAIN_MENU, OPTIONS_MENU }
