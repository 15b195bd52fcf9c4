/*
 * Reads a question list from a binary stream: a 32-bit count, then per question fixed-order fields
 * and two answers of text, mark, cost and six reputation ints.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public static class Serializer
{
    public static List<Question> DeserializeQuestions(System.IO.BinaryReader reader)
    {
        // A zero or negative count gives an empty list; too high a count makes the reader throw at
        // end of stream.
        var count = reader.ReadInt32();

        var results = new List<Question>();

        for(int i = 0; i < count; ++i) {

            results.Add(DeserializeQuestion(reader));
        }


        return results;
    }

    private static Question DeserializeQuestion(System.IO.BinaryReader reader)
    {
        // Initializers run in written order, so this order is the wire format; the enum cast
        // accepts any int, defined or not.
        return new Question {
            Id = reader.ReadInt32(),
            Text = reader.ReadString(),
            FactionId = reader.ReadInt32(),
            Type = (Question.Types)reader.ReadInt32(),
            Positive = DeserializeAnswer(reader),
            Negative = DeserializeAnswer(reader)
        };
    }

    private static Answer DeserializeAnswer(System.IO.BinaryReader reader)
    {
        return new Answer {
            Text = reader.ReadString(),
            Mark = reader.ReadString(),
            Cost = reader.ReadInt32(),
            Reputation = new int[] {
                reader.ReadInt32(),
                reader.ReadInt32(),
                reader.ReadInt32(),
                reader.ReadInt32(),
                reader.ReadInt32(),
                reader.ReadInt32()
            }
        };
    }

}
