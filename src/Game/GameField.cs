using HarmonyLib;

namespace Stylemeter.Game;

/// <summary>
/// Resolves one game field by name, warning when this game version does not
/// have it, so the bonus that reads it is switched off instead of failing.
/// </summary>
internal static class GameField
{
    /// <summary>
    /// Returns null when the field is missing or its type is not exactly TValue; callers must treat
    /// null as "off".
    /// </summary>
    public static AccessTools.FieldRef<TOwner, TValue>? Find<TOwner, TValue>(string name)
    {
        var field = AccessTools.Field(typeof(TOwner), name);
        // Exact type match only: a field of a derived or assignable type is also rejected.
        if (field != null && field.FieldType == typeof(TValue))
        {
            return AccessTools.FieldRefAccess<TOwner, TValue>(field);
        }

        Plugin.Log.LogWarning(
            $"Stylemeter: {typeof(TOwner).Name}.{name} is not in this game version, " +
            "the bonus reading it is off");
        return null;
    }
}
