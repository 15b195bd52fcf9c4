/*
 * Saves and loads serializable objects as binary files in the app's persistent data folder,
 * keeping the previous save as a backup next to the current one. Save serializes into a temporary
 * file first, then turns the current file into the backup and moves the temporary file into its
 * place, so an exception while writing leaves the earlier files as they were. Load reads the
 * current file, or the backup when forced or when the current one is missing; the two-callback
 * overload reads the backup when the first read throws. Delete and FileExists cover both names,
 * and file access goes through one shared IStorage, except FixLoadingIssue, which uses File
 * directly.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// This class is created only for supporting old saves.
/// </summary>
public static class Storage
{
  private enum Postfix
  {
    None,
    Old,
    Temp
  }

  private static IStorage _storage = new UStorage();

  /// <summary>
  /// Saves object to the file.
  /// </summary>
  /// <param name="instance">object to save</param>
  /// <param name="name">file name</param>
  public static void Save( ISerializable instance, string name )
  {
    string temp = GetFileName( name, Postfix.Temp );
    Stream stream = _storage.CreateFile( temp );
    // When the storage cannot create the temporary file, nothing is written and the existing files
    // stay untouched.
    if ( stream == null )
      return;

    string filename = GetFileName( name, Postfix.None );
    string old = GetFileName( name, Postfix.Old );

    using ( var writer = new BinaryWriter( stream ) )
      instance.Serialize( writer );

    // The older backup is deleted before the current file is moved to the backup name, and the
    // temporary file becomes the current one last.
    if ( _storage.FileExist( filename ) ) {
      if ( _storage.FileExist( old ) )
        _storage.DeleteFile( old );
      _storage.MoveFile( filename, old );
    }
    _storage.MoveFile( temp, filename );
  }

  /// <summary>
  /// Reads object from the file.
  /// </summary>
  /// <param name="instance">object to fill</param>
  /// <param name="name">file name</param>
  /// <param name="forceOld">force reads old version</param>
  /// <param name="onError">on fail execute delegate</param>
  public static bool Load( ISerializable instance, string name, bool forceOld, Action<Exception> onError = null )
  {
    var stream = ( Stream )null;
    var fileName = ( string )null;

    if ( !forceOld ) {
      fileName = GetFileName( name, Postfix.None );
      if ( _storage.FileExist( fileName ) )
        stream = _storage.OpenFile( fileName, FileMode.Open );
    }
    // Reached with forceOld or when the current file is missing; once the current file has opened,
    // a later read failure does not lead to the backup here.
    if ( stream == null ) {
      fileName = GetFileName( name, Postfix.Old );
      if ( _storage.FileExist( fileName ) )
        stream = _storage.OpenFile( fileName, FileMode.Open );
    }

    // Having no file at all counts as success and leaves the instance as it was.
    if ( stream == null )
      return true;

    try {
      using ( var reader = new BinaryReader( stream ) )
        instance.Deserialize( reader );

      Debug.LogFormat( "File '{0}' is loaded", fileName );
      return true;
    }
    catch ( Exception ex ) {
      Debug.LogErrorFormat( "File '{0}' is corrupted. Take a look to the next message for more information", fileName );
      Debug.LogException( ex );

      // Returning false lets the two-callback overload try the backup.
      if ( onError != null )
        onError( ex );
      return false;
    }
  }

  public static bool Load( ISerializable instance, string name, Action<Exception> onFirstAttemptFailed = null, Action<Exception> onSecondAttemptFailed = null )
  {
    // For example, when "player.dat" throws while reading, the second attempt reads
    // "player_old.dat"; when "player.dat" is missing, both attempts read the backup.
    if ( !Load( instance, name, false, onFirstAttemptFailed ) )
      return Load( instance, name, true, onSecondAttemptFailed );
    return true;
  }

  public static void Delete( string name )
  {
    var fileName = GetFileName( name, Postfix.None );
    var old = GetFileName( name, Postfix.Old );

    if ( _storage.FileExist( fileName ) )
      _storage.DeleteFile( fileName );

    if ( _storage.FileExist( old ) )
      _storage.DeleteFile( old );
  }

  public static bool FileExists( string name )
  {
    string fileName = GetFileName( name, Postfix.None );
    string old = GetFileName( name, Postfix.Old );

    return _storage.FileExist( fileName ) || _storage.FileExist( old );
  }

  private static string GetFileName( string name, Postfix postfix )
  {
    return Path.Combine( Application.persistentDataPath, GetShortFileName( name, postfix ) );
  }

  private static string GetShortFileName( string name, Postfix postfix )
  {
    var addition = string.Empty;
    switch ( postfix ) {
      case Postfix.Old:
        addition = "_old";
        break;
      case Postfix.Temp:
        addition = "_tmp";
        break;
    }
    // For example, "session" gives "session.dat", "session_old.dat" or "session_tmp.dat".
    return string.Format( "{0}{1}.dat", name, addition );
  }

  public static void FixLoadingIssues()
  {
    var oldPath = Application.persistentDataPath;
    var newPath = Application.persistentDataPath;
    if ( oldPath == newPath )
      return;

    FixLoadingIssue( oldPath, newPath, "player", Postfix.None );
    FixLoadingIssue( oldPath, newPath, "session", Postfix.None );
    FixLoadingIssue( oldPath, newPath, "scenario", Postfix.None );
  }

  private static void FixLoadingIssue( string oldPath, string newPath, string name, Postfix postfix )
  {
    name = GetShortFileName( name, postfix );

    var fileName = Path.Combine( newPath, name );
    var oldFileName = Path.Combine( oldPath, name );

    // No file in the old path - nothing todo
    if ( !File.Exists( oldFileName ) )
      return;

    var newFileExists = File.Exists( fileName );
    // The file from the old path is moved in when the new path has none, or when the new file was
    // created earlier than the old one; a newer file in the new path is kept.
    if ( !newFileExists || ( newFileExists && DateTime.Compare( File.GetCreationTimeUtc( fileName ), File.GetCreationTimeUtc( oldFileName ) ) < 0 ) ) {
      if ( newFileExists ) {
        // BackUp file
        var tmp = Path.Combine( newPath, GetShortFileName( name, Postfix.Temp ) );
        if ( File.Exists( tmp ) )
          File.Delete( tmp );
        // The replaced file is kept under the temporary name, and any file already there is
        // deleted first.
        File.Move( fileName, tmp );
      }
      Debug.LogFormat( "Moving file '{0}' from '{1}' to '{2}'", name, oldPath, newPath );
      File.Move( oldFileName, fileName );
    }
  }
}
