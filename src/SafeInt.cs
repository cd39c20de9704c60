/*
 * Holds an int as value plus a random offset in -1000..1000, and GetValue subtracts the offset
 * again. Each + or - result is a new instance with a fresh offset. Dispose zeroes both fields,
 * after which GetValue returns 0.
 */
using UnityEngine;

public struct SafeInt
{
    private int offset;

    private int value;

    public SafeInt(int value = 0)
    {
        offset = Random.Range(-1000, 1001);
        this.value = value + offset;
    }

    public int GetValue()
    {
        return value - offset;
    }

    public void Dispose()
    {
        offset = 0;
        value = 0;
    }

    public override string ToString()
    {
        return GetValue() + "";
    }

    public static SafeInt operator +(SafeInt f1, SafeInt f2)
    {
        return new SafeInt(f1.GetValue() + f2.GetValue());
    }

    public static SafeInt operator -(SafeInt f1, SafeInt f2)
    {
        return new SafeInt(f1.GetValue() - f2.GetValue());
    }
}
