// Stand-in for the inspector helpers that come with RhoTools: RangedFloat with its MinMaxRange drawer attribute and ReadOnly.
// They sit in the global namespace because files that import only UnityEngine use them.
using System;
using UnityEngine;

[Serializable]
public struct RangedFloat
{
    public float minValue, maxValue;
    public RangedFloat(float aMin, float aMax) { minValue = aMin; maxValue = aMax; }
}

public class MinMaxRangeAttribute : PropertyAttribute
{
    public MinMaxRangeAttribute(float min, float max) { }
}

public class ReadOnlyAttribute : PropertyAttribute { }
