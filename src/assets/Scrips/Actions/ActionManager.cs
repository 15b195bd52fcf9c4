using System.Collections.Generic;
using UnityEngine;

namespace Alpha
{
	/**
	 * @brief Runs the actions of all targets; stepped once a frame by the SceneController.
	 * An added action is started on its target at once, then stepped every frame with the
	 * frame's time until it is done, then stopped and removed. Actions may be added and
	 * removed from inside actions (callbacks): an action added during a step runs from the
	 * next frame on, a removed one is not stepped again. The actions of a target that is a
	 * destroyed Unity object (or a wrapper of a destroyed Transform) are dropped.
	 */
	public class ActionManager
	{
		private class Entry
		{
			public IActionTarget Target;
			public Action Action;
			public bool Removed;
		}

		private List<Entry> _entries = new List<Entry>();
		private bool _updating;

		public void AddAction(IActionTarget target, Action action)
		{
			if (target == null || action == null || Find(target, action) != null)
				return;

			Entry entry = new Entry();
			entry.Target = target;
			entry.Action = action;
			_entries.Add(entry);
			action.Start(target);
		}

		public void RemoveAction(IActionTarget target, Action action)
		{
			Entry entry = Find(target, action);
			if (entry != null)
				Remove(entry);
		}

		public void RemoveAction(IActionTarget target, int tag)
		{
			for (int i = _entries.Count - 1; i >= 0; i--)
			{
				Entry entry = _entries[i];
				if (!entry.Removed && entry.Target == target && entry.Action.Tag == tag)
					Remove(entry);
			}
		}

		public void RemoveTarget(IActionTarget target)
		{
			for (int i = _entries.Count - 1; i >= 0; i--)
			{
				Entry entry = _entries[i];
				if (!entry.Removed && entry.Target == target)
					Remove(entry);
			}
		}

		internal void Update(float dt)
		{
			if (_updating)
				return;
			_updating = true;
			try
			{
				int count = _entries.Count;
				for (int i = 0; i < count; i++)
				{
					Entry entry = _entries[i];
					if (entry.Removed)
						continue;

					if (IsDestroyed(entry.Target))
					{
						entry.Removed = true;
						continue;
					}

					try
					{
						entry.Action.Step(dt);
						if (!entry.Removed && entry.Action.IsDone)
							Remove(entry);
					}
					catch (System.Exception e)
					{
						Debug.LogException(e);
						entry.Removed = true;
					}
				}
			}
			finally
			{
				_entries.RemoveAll(e => e.Removed);
				_updating = false;
			}
		}

		private Entry Find(IActionTarget target, Action action)
		{
			for (int i = 0; i < _entries.Count; i++)
			{
				Entry entry = _entries[i];
				if (!entry.Removed && entry.Target == target && entry.Action == action)
					return entry;
			}
			return null;
		}

		private void Remove(Entry entry)
		{
			entry.Removed = true;
			entry.Action.Stop();
			if (!_updating)
				_entries.Remove(entry);
		}

		private static bool IsDestroyed(IActionTarget target)
		{
			Object unityObject = target as Object;
			if (!ReferenceEquals(unityObject, null))
				return unityObject == null;

			ActionTransformTarget wrapper = target as ActionTransformTarget;
			if (wrapper != null)
				return wrapper.transform == null;

			return false;
		}
	}
}
