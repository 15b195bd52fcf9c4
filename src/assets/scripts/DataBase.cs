/*
 * Lazily loads a single DataBase from the Unity resource named dictatordb. It reads the resource's
 * bytes as a binary stream and keeps the parsed question list for the rest of the run.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class DataBase
{
    #region MainStuff

    private static DataBase _instanceInternal = null;
    
    public DataBase() { }

    public static DataBase Instance
    {
        get
        {
            if (_instanceInternal == null)
            {
                _instanceInternal = Deserialize("dictatordb");
            }

            return _instanceInternal;
        }
    }

    private static DataBase Deserialize(string filename)
    {
        var result = new DataBase();

        using (var reader = new BinaryReader(new MemoryStream((Resources.Load(filename) as TextAsset).bytes)))
        {
            // The two leading integers are read only to move the stream past them before the
            // questions.
            var questionVersion = reader.ReadInt32();

            var version = reader.ReadInt32();

            result.Questions = Serializer.DeserializeQuestions(reader);
        }

        return result;
    }

    #endregion

    public List<Question> Questions;
}
