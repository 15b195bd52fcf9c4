/*
 * Writes a root node after version number 1; loading skips the tree when the stored version is
 * below 1.
 */
using System.IO;

public class DataTree : DataTreeNode, ISerializable
{
	public DataTree()	
	{}
	
	public void Serialize(BinaryWriter writer)
	{
		const int __ver = 1;
		writer.Write(__ver);
		SaveToStream(writer);
	}
	
	public void Deserialize(BinaryReader reader)
	{
		int __ver = reader.ReadInt32();
		if (__ver < 1)
			return;
		LoadFromStream(reader);
	}
}
