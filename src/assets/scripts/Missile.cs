/*
 * Records a missile's origin and target regions, the turn it was launched and the turn it lands,
 * and saves these four integers in a fixed order.
 */
using System.IO;

public class Missile : ISerializable
{
    public int Origin;
    public int Target;
    public int LaunchedTurn;
    public int HitTurn;

    public Missile(){}

    public Missile(int from, int target)
    {
        Origin = from;
        Target = target;
        LaunchedTurn = GameSession.Current.Turns;
        // Flight takes three turns per unit of distance: a missile launched on turn 10 across a
        // distance of 2 hits on turn 16.
        HitTurn = LaunchedTurn + Regions.Instance.GetDistanceBetween(from, target) * 3;
    }

    public Missile(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public void Deserialize(BinaryReader reader)
    {
        Origin = reader.ReadInt32();
        Target = reader.ReadInt32();
        LaunchedTurn = reader.ReadInt32();
        HitTurn = reader.ReadInt32();
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(Origin);
        writer.Write(Target);
        writer.Write(LaunchedTurn);
        writer.Write(HitTurn);
    }
}
