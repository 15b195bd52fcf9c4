// AudienceFactions holds the achievements it raises (Mediator, Tyrant) as AchievementHandler: the handle of an
// achievement that Player.RealPlayer.Achievements.FindAchievement gives, that is Alpha.Achievement itself.
global using AchievementHandler = Alpha.Achievement;
