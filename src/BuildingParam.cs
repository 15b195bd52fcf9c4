/// <summary>
/// Four building parameters, numbered by order, from Money at 0 to Reputation at 3.
/// </summary>
public enum BuildingParam
{
	Money,
	Time,
	Jail,
	Reputation
}
