/// <summary>
/// A counter of a region's building: the small one on the side bar or the big button in the region's management
/// </summary>
public interface IBuildingCounter
{
    void Load(Building building, int regionId = -1);
}
