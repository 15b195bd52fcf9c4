/*
 * Holds typed key/value entries in a tree of nodes, addressed by paths split on '.' or '/', and
 * writes or reads the whole tree as binary. The typed getters and setters go through the path
 * helpers: all keys but the last lead through child nodes, then the last key is read or written
 * with its type tag checked. With create true, setting makes missing nodes and entries and lets a
 * value replace one of another type; with create false it fails or throws instead. SaveToStream
 * and LoadFromStream share one layout per entry: a type byte, the key string, then the value or a
 * nested node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DataTreeNode
{
    public DataTreeNode()
    { }

    /// <summary>
    /// Returns false only when the key is missing and create is false. A present key of another
    /// type throws unless create is true; for example, SetInt32("a", 5, false) on a Float entry "a"
    /// throws, while create true turns "a" into Int32 5.
    /// </summary>
    protected bool SetValue(string key, object value, DataTypes dtype, bool create)
    {
        DataEntry entry = null;
        _entries.TryGetValue(key, out entry);
        if (entry == null)
        {
            if (!create)
                return false;

            entry = new DataEntry(dtype, value);
            _entries.Add(key, entry);
            return true;
        }

        if (entry.DataType != dtype && !create)
        {
            throw new InvalidCastException(
                string.Format("Invalid cast form '{0}' to '{1}' for '{2}'. (Overwriting is disabled)", dtype, entry.DataType, key));
        }

        entry.DataType = dtype;
        entry.DataObject = value;

        return true;
    }

    /// <summary>
    /// A missing key gives the default, and a present key of another type throws instead of
    /// converting, so GetInt64 on an Int32 entry throws InvalidCastException.
    /// </summary>
    protected T GetValue<T>(string key, DataTypes dtype, T defaultValue)
    {
        DataEntry entry = null;
        _entries.TryGetValue(key, out entry);
        if (entry == null)
            return defaultValue;

        if (entry.DataType != dtype)
        { 
            throw new InvalidCastException(
                string.Format("Invalid cast form '{0}' to '{1}' for '{2}'", entry.DataType, dtype, key));
        }

        return (T)entry.DataObject;
    }

    /// <summary>
    /// A missing key with create builds an empty child, and an existing node is returned as is. A
    /// non-node value becomes a new node when create is true; otherwise it is logged and null
    /// returned when returnNullIfError is set, or InvalidCastException is thrown.
    /// </summary>
    protected DataTreeNode GetNodeInstance(string key, bool create, bool returnNullIfError)
    {
        DataEntry entry = null;
        _entries.TryGetValue(key, out entry);
        if (entry == null)
        {
            if (!create)
                return null;

            DataTreeNode node = new DataTreeNode();
            _entries.Add(key, new DataEntry(DataTypes.Node, node));
            return node;
        }
        
        if (entry.DataType == DataTypes.Node)
        {
            return (DataTreeNode)entry.DataObject;
        }

        if (create)
        {
            DataTreeNode node = new DataTreeNode();
            entry.DataType = DataTypes.Node;
            entry.DataObject = node;
            return node;
        }

        if (returnNullIfError)
        {
            Debug.Log(
                string.Format("Invalid cast form '{0}' to '{1}' for '{2}'", entry.DataType, DataTypes.Node, key));
            return null;
        }

        throw new InvalidCastException(
            string.Format("Invalid cast form '{0}' to '{1}' for '{2}'", entry.DataType, DataTypes.Node, key));
    }

    /// <summary>
    /// Walks the first count keys and stops early with null when a step yields none; a count of 0
    /// returns this node.
    /// </summary>
    protected DataTreeNode GetNodeInstance(string[] keys, int count, bool create, bool returnNullIfError)
    {
        DataTreeNode node = this;
        for (int i = 0; i < count; i++)
        {
            node = node.GetNodeInstance(keys[i], create, returnNullIfError);
            if (node == null)
                break;
        }
        return node;
    }

    protected bool SetValueWithPath(string path, object value, DataTypes dtype, bool create)
    {
        // For example, "player.stats/level" splits into three keys: the first two name nodes and
        // "level" names the value.
        string[] keys = path.Split(new char[2] { '.', '/' });
        int lastKeyIndex = keys.Length - 1;

        // Path errors throw here rather than return null, so a non-node value in the middle of the
        // path throws when create is false.
        DataTreeNode node = GetNodeInstance(keys, lastKeyIndex, create, false);
        if (node == null)
            return false;

        return node.SetValue(keys[lastKeyIndex], value, dtype, create);
    }

    protected T GetValueWithPath<T>(string path, DataTypes dtype, T defaultValue)
    {
        string[] keys = path.Split(new char[2] { '.', '/' });
        int lastKeyIndex = keys.Length - 1;

        // Reads never create nodes, and a non-node on the path gives the default value, with a log
        // entry, instead of an exception.
        DataTreeNode node = GetNodeInstance(keys, lastKeyIndex, false, true);
        if (node == null)
            return defaultValue;

        return node.GetValue<T>(keys[lastKeyIndex], dtype, defaultValue);
    }

    /// <summary>
    /// The entry count comes first, then for each entry a type byte, the key and its payload; nodes
    /// recurse, so a nested node's own count follows its key.
    /// </summary>
    public void SaveToStream(BinaryWriter stream)
    {
        stream.Write(_entries.Count);
        foreach (var node in _entries)
        {
            DataTypes dtype = node.Value.DataType;
            var data = node.Value.DataObject;
            // A null value is written with the Null tag and no payload, whatever type it was set
            // with, as with SetString("name", null).
            if (data == null)
                dtype = DataTypes.Null;

            stream.Write((byte)dtype);
            stream.Write(node.Key);

            switch (dtype)
            {
            case DataTypes.Node:
                ((DataTreeNode)data).SaveToStream(stream);
                break;

            case DataTypes.Boolean:
                stream.Write((bool)node.Value.DataObject);
                break;

            case DataTypes.Byte:
                stream.Write((byte)node.Value.DataObject);
                break;

            case DataTypes.Char:
                stream.Write((char)node.Value.DataObject);
                break;

            case DataTypes.Int32:
                stream.Write((int)node.Value.DataObject);
                break;

            case DataTypes.UInt32:
                stream.Write((uint)node.Value.DataObject);
                break;

            case DataTypes.Int64:
                stream.Write((long)node.Value.DataObject);
                break;

            case DataTypes.UInt64:
                stream.Write((ulong)node.Value.DataObject);
                break;

            case DataTypes.Float:
                stream.Write((float)node.Value.DataObject);
                break;

            case DataTypes.String:
                stream.Write((string)node.Value.DataObject);
                break;

            case DataTypes.Null:
                break;

            default:
                throw new NotSupportedException(string.Format("Type '{0}' is not supported", dtype));
            }
        }
    }

	/// <summary>
	/// Reads the count and entries in the layout SaveToStream writes, recursing for nodes, and
	/// returns false when the stream ends early or a nested node fails. Loaded keys overwrite
	/// existing entries with the same key, and other existing entries are kept.
	/// </summary>
	public bool LoadFromStream(BinaryReader stream)
    {
        int count = stream.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            // PeekChar gives -1 at the end of the stream, which here means the stream holds fewer
            // entries than the stored count.
            if (stream.PeekChar() == -1)
            {
                Debug.LogError("Data corrupted");
                return false;
            }
            string key = null;
            object data = null;
            DataTypes dtype = (DataTypes)stream.ReadByte();
            key = stream.ReadString();
            switch (dtype)
            {
            case DataTypes.Node:
                DataTreeNode node = new DataTreeNode();
                if (!node.LoadFromStream(stream))
                    return false;

                data = node;
                break;

            case DataTypes.Boolean:
                data = stream.ReadBoolean();
                break;

            case DataTypes.Byte:
                data = stream.ReadByte();
                break;

            case DataTypes.Char:
                data = stream.ReadChar();
                break;

            case DataTypes.Int32:
                data = stream.ReadInt32();
                break;

            case DataTypes.UInt32:
                data = stream.ReadUInt32();
                break;

            case DataTypes.Int64:
                data = stream.ReadInt64();
                break;

            case DataTypes.UInt64:
                data = stream.ReadUInt64();
                break;

            case DataTypes.Float:
                data = stream.ReadSingle();
                break;

            case DataTypes.String:
                data = stream.ReadString();
                break;

            case DataTypes.Null:
                break;

            // An unknown type byte throws after its key has been read, because the size of its
            // payload is not known.
            default:
                throw new NotSupportedException(string.Format("Type '{0}' is not supported", dtype));
            }
            // Null-tagged entries and empty keys are skipped, so a value saved as null leaves no
            // entry and later reads return the default.
            if (!string.IsNullOrEmpty(key) && data != null)
                _entries[key] = new DataEntry(dtype, data);
        }
        return true;
    }

    public bool Remove(string key)
    {
        return _entries.Remove(key);
    }

    /// <summary>
    /// Unlike the setters, every path segment names a node, so GetNode("a.b") returns node b inside
    /// a; errors along the way throw rather than return null.
    /// </summary>
    public DataTreeNode GetNode(string path, bool create = false)
    {
        string[] keys = path.Split(new char[2] { '.', '/' });
        int count = keys.Length;
        return GetNodeInstance(keys, count, create, false);
    }
    /// <summary>
    /// Stores the passed node object itself, so later changes to that node show up in this tree.
    /// </summary>
    public bool SetNode(string key, DataTreeNode value, bool create = true)
    {
        return SetValueWithPath(key, value, DataTypes.Node, create);
    }

    public bool GetBoolean(string key, bool defaultValue)
    {
        return GetValueWithPath(key, DataTypes.Boolean, defaultValue);
    }
    public bool SetBoolean(string key, bool value, bool create = true)
    {
        return SetValueWithPath(key, value, DataTypes.Boolean, create);
    }

    public byte GetByte(string key, byte defaultValue)
    {
        return GetValueWithPath(key, DataTypes.Byte, defaultValue);
    }
    public bool SetByte(string key, byte value, bool create = true)
    {
        return SetValueWithPath(key, value, DataTypes.Byte, create);
    }

    public char GetChar(string key, char defaultValue)
    {
        return GetValueWithPath(key, DataTypes.Char, defaultValue);
    }
    public bool SetChar(string key, char value, bool create = true)
    {
        return SetValueWithPath(key, value, DataTypes.Char, create);
    }

    public int GetInt32(string key, int defaultValue = 0)
    {
        return GetValueWithPath(key, DataTypes.Int32, defaultValue);
    }
    public bool SetInt32(string key, int value, bool create = true)
    {
        return SetValueWithPath(key, value, DataTypes.Int32, create);
    }

    public uint GetUInt32(string key, uint defaultValue)
    {
        return GetValueWithPath(key, DataTypes.UInt32, defaultValue);
    }
    public bool SetUInt32(string key, uint value, bool create = true)
    {
        return SetValueWithPath(key, value, DataTypes.UInt32, create);
    }

    public long GetInt64(string key, long defaultValue = 0)
    {
        return GetValueWithPath(key, DataTypes.Int64, defaultValue);
    }
    public bool SetInt64(string key, long value, bool create = true)
    {
        return SetValueWithPath(key, value, DataTypes.Int64, create);
    }

    public ulong GetUInt64(string key, ulong defaultValue)
    {
        return GetValueWithPath(key, DataTypes.UInt64, defaultValue);
    }
    public bool SetUInt64(string key, ulong value, bool create = true)
    {
        return SetValueWithPath(key, value, DataTypes.UInt64, create);
    }

    public float GetFloat(string key, float defaultValue)
    {
        return GetValueWithPath(key, DataTypes.Float, defaultValue);
    }
    public bool SetFloat(string key, float value, bool create = true)
    {
        return SetValueWithPath(key, value, DataTypes.Float, create);
    }

    public string GetString(string key, string defaultValue)
    {
        return GetValueWithPath(key, DataTypes.String, defaultValue);
    }
    public bool SetString(string key, string value, bool create = true)
    {
        return SetValueWithPath(key, value, DataTypes.String, create);
    }

    /// <summary>
    /// These numeric values are written as the type byte in streams, so reordering or inserting
    /// members changes how saved data is read back.
    /// </summary>
    protected enum DataTypes : byte
    {
        Node,
        Boolean,
        Char,
        Byte,
        Int32,
        UInt32,
        Int64,
        UInt64,
        Float,
        String,
        Null
    }

    /// <summary>
    /// A mutable pair of type tag and boxed value; SetValue and GetNodeInstance change both fields
    /// in place when they overwrite an entry.
    /// </summary>
    protected class DataEntry
    {
        public DataTypes DataType;

        public object DataObject;

        public DataEntry(DataTypes dtype, object value)
        {
            DataType = dtype;
            DataObject = value;
        }
    }
    protected Dictionary<string, DataEntry> _entries = new Dictionary<string, DataEntry>();
}
