/*
 * Keeps each achievement's counter as an integer in the real player's data tree, under
 * "Achievement." plus its name. Every write also reports progress as a percentage. IncreaseBy and
 * ResetSessionAchievements both go through SetData.
 */
using Alpha;

public static class AchievementProgress
{
    public static DataTreeNode Data = Player.RealPlayer.DataRoot;

    public static int GetData( Achievement achievement )
    {
        return Data.GetInt32( "Achievement." + achievement.Name );
    }

    public static void SetData( Achievement achievement, int value )
    {
        Data.SetInt32( "Achievement." + achievement.Name, value );
        // Progress is the counter divided by Count, scaled to 100: Count 4 and value 3 give 75.
        Player.RealPlayer.Achievements.UpdateAchievement( achievement, 100.0f / achievement.Count * value );
    }

    public static void IncreaseBy( this Achievement achievement, int value = 1 )
    {
        if( uxAssembly.Instance.IsFree ) return;

        SetData( achievement, GetData( achievement ) + value );
    }

    public static void ResetSessionAchievements()
    {
        foreach( Achievement achievement in Player.RealPlayer.Achievements.All.Values )
        {
            if( achievement.OneSession )
            {
                SetData( achievement, 0 );
            }
        }
    }
}
