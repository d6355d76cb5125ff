namespace Stylemeter.Core;

/// <summary>
/// How a bonus is priced. Flat ignores every multiplier but the points multiplier; Action is paid
/// per qualifying hit and wears off as one thread is repeated; Move is paid once per move.
/// </summary>
internal enum Scaling
{
    Flat,
    Action,
    Move,
}
