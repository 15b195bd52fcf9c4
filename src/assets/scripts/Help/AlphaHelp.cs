using UnityEngine;

namespace Alpha
{
	/// <summary>
	/// The framework's name for the game helpers: code inside namespace Alpha (and files that name
	/// Alpha.Help) reaches the same helpers as the global Help.
	/// </summary>
	public static class Help
	{
		public static System.Random Random
		{ get { return global::Help.Random; } }

		public static Vector3 ScreenSize
		{ get { return global::Help.ScreenSize; } }

		public static Vector3 ScreenCenter
		{ get { return global::Help.ScreenCenter; } }

		public static Vector3 TargetScreenSize
		{ get { return global::Help.TargetScreenSize; } }

		public static Vector3 TargetScreenZero
		{ get { return global::Help.TargetScreenZero; } }

		public static Vector3 TargetScreenMax
		{ get { return global::Help.TargetScreenMax; } }

		public static Vector3 TargetScreenCenter
		{ get { return global::Help.TargetScreenCenter; } }

		public static Vector3 TargetScreenScale
		{ get { return global::Help.TargetScreenScale; } }

		public static Color SetOpacity(Color color, float opacity)
		{
			return global::Help.SetOpacity(color, opacity);
		}

		public static Vector3 Translate(Vector3 position, float x = 0f, float y = 0f, float z = 0f)
		{
			return global::Help.Translate(position, x, y, z);
		}

		public static void LoadAchievements()
		{
			global::Help.LoadAchievements();
		}
	}
}
