using System.Collections.Generic;
using UnityEngine;

namespace Alpha
{
	/**
	 * @brief Small runtime helpers of the framework: layers, sprite collections, common actions.
	 */
	public static class RuntimeTools
	{
		private static readonly Dictionary<string, tk2dSpriteCollectionData> _collections = new Dictionary<string, tk2dSpriteCollectionData>();

		/**
		 * @brief Sets the layer of the object (and of all its children if recursive).
		 */
		public static void SetLayer(this GameObject obj, int layer, bool recursive = false)
		{
			if (obj == null)
				return;

			obj.layer = layer;
			if (!recursive)
				return;

			foreach (Transform child in obj.transform)
				SetLayer(child.gameObject, layer, true);
		}

		/**
		 * @brief Loads the sprite collection from resources; with useCache the collection is loaded once per path.
		 */
		public static tk2dSpriteCollectionData LoadSpriteCollectionData(string path, bool useCache)
		{
			tk2dSpriteCollectionData data;
			if (useCache && _collections.TryGetValue(path, out data) && data != null)
				return data;

			data = Resources.Load<tk2dSpriteCollectionData>(path);
			if (data == null)
				Debug.LogWarningFormat("Sprite collection '{0}' is not found", path);
			else if (useCache)
				_collections[path] = data;
			return data;
		}

		/**
		 * @brief Endless pulse (scale up and back) to draw attention to a button.
		 * @param tag tag of the action (to stop it with StopAction(tag))
		 * @param delay wait before each pulse
		 * @param pause extra wait after each pulse
		 */
		public static Action CreatePulseAction(int tag, float delay, float pause)
		{
			Action pulse = new ActionRepeatForever(
				new ActionSequence(
					new ActionDelay(delay),
					new ActionEaseSinOut(new ActionScaleTo(1.1f, 0.3f)),
					new ActionEaseSinIn(new ActionScaleTo(1f, 0.3f)),
					new ActionDelay(pause + 0.4f)));
			pulse.Tag = tag;
			return pulse;
		}
	}
}
