// Stand-in for the GameAnalytics SDK's event enums (GAResourceFlowType, GAProgressionStatus, GAErrorSeverity): the game
// only passes them through uxGameAnalytics's signatures and names none of their values, so they have none here.
public enum GAResourceFlowType
{
}

public enum GAProgressionStatus
{
}

public enum GAErrorSeverity
{
}
