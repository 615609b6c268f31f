/*
 * Sets the EventSystem drag threshold from screen density once at start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	[RequireComponent(typeof(EventSystem))]
	[AddComponentMenu("UI/Extensions/DragCorrector")]
	public class DragCorrector : MonoBehaviour
	{
		public int baseTH = 6;
		public int basePPI = 210;
		public int dragTH;

		void Start()
		{
			// For example, at 420 dpi the threshold is 6 * 420 / 210 = 12 pixels. Integer division
			// truncates, and a dpi of 0 gives a threshold of 0.
			dragTH = (baseTH * (int)Screen.dpi) / basePPI;
			EventSystem evSys = GetComponent<EventSystem>();
			if (evSys)
				evSys.pixelDragThreshold = dragTH;
		}
	}
}
