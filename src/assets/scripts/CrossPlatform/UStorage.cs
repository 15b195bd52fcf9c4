/*
 * Forwards each IStorage call directly to the matching static System.IO.File method, treating
 * names as file paths.
 */
using System.IO;

public class UStorage : IStorage
{
	public Stream CreateFile(string name)
	{
		return File.Create(name);
	}
	
	public Stream OpenFile(string name, FileMode mode)
	{
		return File.Open(name, mode);
	}
	
	public void DeleteFile(string name)
	{
		File.Delete(name);
	}
	
	/// <summary>
	/// File.Move throws if destination exists.
	/// </summary>
	public void MoveFile(string source, string destination)
	{
		File.Move(source, destination);
	}
	
	public bool FileExist(string name)
	{
		return File.Exists(name);
	}
}
