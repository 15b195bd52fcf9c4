using UnityEngine;

namespace Alpha
{
	/**
	 * @brief Something actions can run on: its position (local or world, as ActionsLocalMode says),
	 * scale, rotation (euler angles), colour and visibility, and the running of its actions.
	 */
	public interface IActionTarget
	{
		Vector3 Position { get; set; }
		Vector3 Scale { get; set; }
		Vector3 Rotation { get; set; }
		Color Color { get; set; }
		bool Visible { get; set; }
		bool ActionsLocalMode { get; set; }

		void RunAction(Action action);
		void StopAction(Action action);
		void StopAction(int tag);
		void StopAllActions();
	}
}
