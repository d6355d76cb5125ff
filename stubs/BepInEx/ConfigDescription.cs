// Stand-in for BepInEx's setting descriptions and value ranges (BepInEx.Configuration).
using System;

namespace BepInEx.Configuration;

public class ConfigDescription {
    public string Description { get; }
    public AcceptableValueBase AcceptableValues { get; }

    public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) {
        Description = description;
        AcceptableValues = acceptableValues;
    }
}

public abstract class AcceptableValueBase {
    public abstract object Clamp(object value);
    public abstract string ToDescriptionString();
}

public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable {
    public T MinValue { get; }
    public T MaxValue { get; }

    /// <summary>
    /// Takes any bounds here, while BepInEx throws an ArgumentException unless minValue is below
    /// maxValue.
    /// </summary>
    public AcceptableValueRange(T minValue, T maxValue) {
        MinValue = minValue;
        MaxValue = maxValue;
    }

    public override object Clamp(object value) {
        if (MinValue.CompareTo(value) > 0) return MinValue;
        if (MaxValue.CompareTo(value) < 0) return MaxValue;
        return value;
    }

    public override string ToDescriptionString() => $"# Acceptable value range: From {MinValue} to {MaxValue}";
}
