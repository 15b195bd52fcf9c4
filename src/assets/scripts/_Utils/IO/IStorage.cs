/*
 * Declares create, open, delete, move and exist operations on named files, returning Streams.
 */
using System.IO;

public interface IStorage
{
    Stream CreateFile(string name);
    Stream OpenFile(string name, FileMode mode);
    void DeleteFile(string name);
    void MoveFile(string source, string destination);
    bool FileExist(string name);
}
