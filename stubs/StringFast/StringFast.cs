// Stand-in for the StringFast single-file utility: a reusable character buffer for building
// strings without intermediate allocations; ToString makes one string and caches it until the
// next change.
using System;

/// <summary>
/// Builds text in one growable char array. Append and Replace write into it, doubling it (or more)
/// when room runs short. ToString makes a string once and caches it until the next Append or
/// Replace. Append of an int writes its digits in place, and Replace allocates a new array only
/// once it finds a first match.
/// </summary>
public class StringFast
{
    char[] buffer;
    int length;
    string cached;

    public StringFast(int initialCapacity = 32)
    {
        buffer = new char[Math.Max(1, initialCapacity)];
    }

    public StringFast Clear()
    {
        length = 0;
        cached = string.Empty;
        return this;
    }

    public StringFast Append(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return this;
        }
        Reserve(value.Length);
        value.CopyTo(0, buffer, length, value.Length);
        length += value.Length;
        cached = null;
        return this;
    }

    public StringFast Append(int value)
    {
        // Digits are written backwards into place, with no temporary string.
        uint magnitude = value < 0 ? (uint)(-(long)value) : (uint)value;
        int digits = 1;
        for (uint rest = magnitude / 10; rest > 0; rest /= 10)
        {
            digits++;
        }
        int total = digits + (value < 0 ? 1 : 0);
        Reserve(total);
        if (value < 0)
        {
            buffer[length] = '-';
        }
        int index = length + total - 1;
        do
        {
            buffer[index--] = (char)('0' + magnitude % 10);
            magnitude /= 10;
        }
        while (magnitude > 0);
        length += total;
        cached = null;
        return this;
    }

    // Replaces every occurrence of oldValue with newValue, in place.
    public StringFast Replace(string oldValue, string newValue)
    {
        if (string.IsNullOrEmpty(oldValue) || length < oldValue.Length)
        {
            return this;
        }
        if (newValue == null)
        {
            newValue = string.Empty;
        }

        char[] result = null;
        int resultLength = 0;
        int copiedUpTo = 0;
        int i = 0;
        while (i <= length - oldValue.Length)
        {
            if (Matches(i, oldValue))
            {
                if (result == null)
                {
                    result = new char[Math.Max(buffer.Length, length * 2 + newValue.Length)];
                }
                resultLength = Copy(ref result, resultLength, buffer, copiedUpTo, i - copiedUpTo);
                if (resultLength + newValue.Length > result.Length)
                {
                    Array.Resize(ref result, Math.Max(result.Length * 2, resultLength + newValue.Length));
                }
                newValue.CopyTo(0, result, resultLength, newValue.Length);
                resultLength += newValue.Length;
                i += oldValue.Length;
                copiedUpTo = i;
            }
            else
            {
                i++;
            }
        }
        if (result == null)
        {
            return this;
        }
        resultLength = Copy(ref result, resultLength, buffer, copiedUpTo, length - copiedUpTo);
        buffer = result;
        length = resultLength;
        cached = null;
        return this;
    }

    public override string ToString()
    {
        if (cached == null)
        {
            cached = new string(buffer, 0, length);
        }
        return cached;
    }

    bool Matches(int index, string value)
    {
        for (int j = 0; j < value.Length; j++)
        {
            if (buffer[index + j] != value[j])
            {
                return false;
            }
        }
        return true;
    }

    static int Copy(ref char[] target, int targetLength, char[] source, int sourceIndex, int count)
    {
        if (targetLength + count > target.Length)
        {
            Array.Resize(ref target, Math.Max(target.Length * 2, targetLength + count));
        }
        Array.Copy(source, sourceIndex, target, targetLength, count);
        return targetLength + count;
    }

    void Reserve(int extra)
    {
        if (length + extra > buffer.Length)
        {
            Array.Resize(ref buffer, Math.Max(buffer.Length * 2, length + extra));
        }
    }
}
