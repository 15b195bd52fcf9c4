using UnityEngine;

namespace Alpha
{
	/**
	 * @brief Calls a function with the action's target, once each time the action runs.
	 */
	public class ActionCallFunc : ActionInstant
	{
		private System.Action<IActionTarget> _func;

		public ActionCallFunc(System.Action<IActionTarget> func)
		{
			_func = func;
		}

		protected override void Execute()
		{
			if (_func != null)
				_func(_target);
		}
	}


	/**
	 * @brief Destroys a game object (for a component: the object it is on).
	 */
	public class ActionDestroy : ActionInstant
	{
		private Object _object;

		public ActionDestroy(Object obj)
		{
			_object = obj;
		}

		protected override void Execute()
		{
			Component component = _object as Component;
			Object victim = component != null ? component.gameObject : _object;
			if (victim != null)
				Object.Destroy(victim);
		}
	}
}
