/*
 * Static helpers that carry int and string arrays over Unity's NetworkWriter and NetworkReader.
 * Each writer sends a 16-bit count and then the items: ints as packed UInt32, strings in the
 * writer's string format. A null array is sent as count 0, so it reads back as an empty array, not
 * null. The Second, Third and Fourth int writers produce the same bytes as _WriteArrayInt32_None,
 * so _ReadArrayInt32_None reads the output of all four.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Unity
{
public class GeneratedNetworkCode
{
    public static int[] _ReadArrayInt32_None(NetworkReader reader)
    {
        UInt16 n = reader.ReadUInt16();
        if (n == 0)
        {
            return new int[0];
        }
        int[] obj = new int[n];
        for (int i = 0; i < n; i++)
        {
            // Ints go out as unsigned values and come back through an unchecked cast. For example,
            // -1 travels as 4294967295, the largest packed size, and reads back as -1, while small
            // non-negative values take fewer bytes.
            obj[i] = (int)reader.ReadPackedUInt32();
        }
        return obj;
    }

    public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value)
    {
        if (value == null)
        {
            writer.Write((UInt16)0);
            return;
        }
        // The count is cut to 16 bits and only that many items follow, so the readers here
        // handle at most 65535 items and stay in step.
        UInt16 n = (UInt16)value.Length;
        writer.Write(n);
        for (UInt16 i = 0; i < n; i++)
        {
            writer.WritePackedUInt32((UInt32)value[i]);
        }
    }

    public static void _WriteArrayInt32_Second(NetworkWriter writer, int[] value)
    {
        if (value == null)
        {
            writer.Write((UInt16)0);
            return;
        }
        UInt16 n = (UInt16)value.Length;
        writer.Write(n);
        for (UInt16 i = 0; i < n; i += 1)
        {
            writer.WritePackedUInt32((UInt32)value[i]);
        }
    }

    public static string[] _ReadArrayString_None(NetworkReader reader)
    {
        UInt16 n = reader.ReadUInt16();
        if (n == 0)
        {
            return new string[0];
        }
        string[] obj = new string[n];
        // Reads exactly the count that was written, so reader and writer must agree on element
        // type and order.
        for (int i = 0; i < n; i++)
        {
            obj[i] = reader.ReadString();
        }
        return obj;
    }

    public static void _WriteArrayString_None(NetworkWriter writer, string[] value)
    {
        if (value == null)
        {
            writer.Write((UInt16)0);
            return;
        }
        UInt16 n = (UInt16)value.Length;
        writer.Write(n);
        for (UInt16 i = 0; i < n; i++)
        {
            writer.Write(value[i]);
        }
    }

    public static void _WriteArrayInt32_Third(NetworkWriter writer, int[] value)
    {
        if (value == null)
        {
            writer.Write((UInt16)0);
            return;
        }
        UInt16 n = (UInt16)value.Length;
        writer.Write(n);
        for (UInt16 i = 0; i < n; i += 1)
        {
            writer.WritePackedUInt32((UInt32)value[i]);
        }
    }

    public static void _WriteArrayInt32_Fourth(NetworkWriter writer, int[] value)
    {
        if (value == null)
        {
            writer.Write((UInt16)0);
            return;
        }
        UInt16 n = (UInt16)value.Length;
        writer.Write(n);
        for (UInt16 i = 0; i < n; i += 1)
        {
            writer.WritePackedUInt32((UInt32)value[i]);
        }
    }
}

}
