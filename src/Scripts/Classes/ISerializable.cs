/*
 * Writes a type's state to a binary stream and reads it back.
 */
using System.IO;

public interface ISerializable
{
	void Serialize(BinaryWriter writer);
	void Deserialize(BinaryReader reader);
}
