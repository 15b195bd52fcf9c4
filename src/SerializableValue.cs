/*
 * Wraps one boxed value from a small fixed set of types together with a type tag, so mixed values
 * such as session state entries can be written to and read from a binary stream. Implicit
 * conversions from each supported type pick the tag. Serialize writes the tag byte followed by
 * that type's fields, and Deserialize reads the tag and then the same fields in the same order.
 */
using System;
using System.IO;
using UnityEngine;

public class SerializableValue : ISerializable
{
    /// <summary>
    /// Each member's numeric value is written to saves as a byte, from Float at 0 up to Byte at 10,
    /// so inserting or reordering members changes how existing data is read.
    /// </summary>
    private enum Types : byte
    {
        Float,
        String,
        Int32,
        Double,
        UInt32,
        Vector3,
        Vector2,
        Quaternion,
        Color,
        Boolean,
        Byte
    }

    /// <summary>
    /// Set only by the private constructor and by Deserialize.
    /// </summary>
    private SerializableValue.Types Type;

    /// <summary>
    /// Public, but Serialize unboxes it with the cast for Type, so it must hold a boxed value of
    /// exactly that type; a boxed int under a Float tag throws InvalidCastException.
    /// </summary>
    public object Value;

    /// <summary>
    /// Reached only through the implicit conversions, each of which supplies the tag that matches
    /// the value's type.
    /// </summary>
    private SerializableValue(object value, SerializableValue.Types type)
    {
        this.Type = type;
        this.Value = value;
    }

    /// <summary>
    /// Reads the tag and payload straight from the stream; for an unknown tag, Value stays null.
    /// </summary>
    public SerializableValue(BinaryReader reader)
    {
        this.Deserialize(reader);
    }

    /// <summary>
    /// Emits the tag first; an int 5, for example, becomes the Int32 tag byte followed by the four
    /// bytes of the value.
    /// </summary>
    public void Serialize(BinaryWriter writer)
    {
        writer.Write((byte)this.Type);
        switch (this.Type)
        {
            case SerializableValue.Types.Float:
                writer.Write((float)this.Value);
                return;
            case SerializableValue.Types.String:
                writer.Write((string)this.Value);
                return;
            case SerializableValue.Types.Int32:
                writer.Write((int)this.Value);
                return;
            case SerializableValue.Types.Byte:
                writer.Write((byte)this.Value);
                return;
            case SerializableValue.Types.UInt32:
                writer.Write((uint)this.Value);
                return;
            case SerializableValue.Types.Double:
                writer.Write((double)this.Value);
                return;
            case SerializableValue.Types.Vector2:
                {
                    Vector2 vector = (Vector2)this.Value;
                    writer.Write(vector.x);
                    writer.Write(vector.y);
                    return;
                }
            case SerializableValue.Types.Vector3:
                {
                    Vector3 vector = (Vector3)this.Value;
                    writer.Write(vector.x);
                    writer.Write(vector.y);
                    writer.Write(vector.z);
                    return;
                }
            // Quaternion components are written w first, then x, y, z, matching the read order in
            // Deserialize.
            case SerializableValue.Types.Quaternion:
                {
                    Quaternion quaternion = (Quaternion)this.Value;
                    writer.Write(quaternion.w);
                    writer.Write(quaternion.x);
                    writer.Write(quaternion.y);
                    writer.Write(quaternion.z);
                    return;
                }
            case SerializableValue.Types.Color:
                {
                    Color color = (Color)this.Value;
                    writer.Write(color.r);
                    writer.Write(color.g);
                    writer.Write(color.b);
                    writer.Write(color.a);
                    return;
                }
            case SerializableValue.Types.Boolean:
                writer.Write((bool)this.Value);
                return;
            // An unrecognised tag writes only the tag byte and no payload.
            default:
                return;
        }
    }

    /// <summary>
    /// Reads the tag byte and then exactly the fields Serialize wrote for that tag, keeping the
    /// stream position in step with the data around it, such as the next key in GameSession's
    /// StateValues.
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
        this.Type = (SerializableValue.Types)reader.ReadByte();
        switch (this.Type)
        {
            case SerializableValue.Types.Float:
                this.Value = reader.ReadSingle();
                return;
            case SerializableValue.Types.String:
                this.Value = reader.ReadString();
                return;
            case SerializableValue.Types.Int32:
                this.Value = reader.ReadInt32();
                return;
            case SerializableValue.Types.Byte:
                this.Value = reader.ReadByte();
                return;
            case SerializableValue.Types.UInt32:
                this.Value = reader.ReadUInt32();
                return;
            case SerializableValue.Types.Double:
                this.Value = reader.ReadDouble();
                return;
            case SerializableValue.Types.Vector2:
                this.Value = new Vector2
                {
                    x = reader.ReadSingle(),
                    y = reader.ReadSingle()
                };
                return;
            case SerializableValue.Types.Vector3:
                this.Value = new Vector3
                {
                    x = reader.ReadSingle(),
                    y = reader.ReadSingle(),
                    z = reader.ReadSingle()
                };
                return;
            case SerializableValue.Types.Quaternion:
                this.Value = new Quaternion
                {
                    w = reader.ReadSingle(),
                    x = reader.ReadSingle(),
                    y = reader.ReadSingle(),
                    z = reader.ReadSingle()
                };
                return;
            case SerializableValue.Types.Color:
                this.Value = new Color
                {
                    r = reader.ReadSingle(),
                    g = reader.ReadSingle(),
                    b = reader.ReadSingle(),
                    a = reader.ReadSingle()
                };
                return;
            case SerializableValue.Types.Boolean:
                this.Value = reader.ReadBoolean();
                return;
            // An unknown tag reads nothing further and leaves Value unchanged.
            default:
                return;
        }
    }

    /// <summary>
    /// These conversions let callers pass plain values wherever a SerializableValue is expected, so
    /// AddValue("key", 5) stores a boxed 5 tagged Int32.
    /// </summary>
    public static implicit operator SerializableValue(string value)
    {
        return new SerializableValue(value, SerializableValue.Types.String);
    }

    public static implicit operator SerializableValue(float value)
    {
        return new SerializableValue(value, SerializableValue.Types.Float);
    }

    public static implicit operator SerializableValue(int value)
    {
        return new SerializableValue(value, SerializableValue.Types.Int32);
    }

    public static implicit operator SerializableValue(uint value)
    {
        return new SerializableValue(value, SerializableValue.Types.UInt32);
    }

    public static implicit operator SerializableValue(double value)
    {
        return new SerializableValue(value, SerializableValue.Types.Double);
    }

    public static implicit operator SerializableValue(Vector2 value)
    {
        return new SerializableValue(value, SerializableValue.Types.Vector2);
    }

    public static implicit operator SerializableValue(Vector3 value)
    {
        return new SerializableValue(value, SerializableValue.Types.Vector3);
    }

    public static implicit operator SerializableValue(Quaternion value)
    {
        return new SerializableValue(value, SerializableValue.Types.Quaternion);
    }

    public static implicit operator SerializableValue(Color value)
    {
        return new SerializableValue(value, SerializableValue.Types.Color);
    }

    public static implicit operator SerializableValue(bool value)
    {
        return new SerializableValue(value, SerializableValue.Types.Boolean);
    }
    /// <summary>
    /// A byte gets its own Byte tag and is written and read as a single byte, not widened to Int32.
    /// </summary>
    public static implicit operator SerializableValue(byte value)
    {
        return new SerializableValue(value, SerializableValue.Types.Byte);
    }
}
