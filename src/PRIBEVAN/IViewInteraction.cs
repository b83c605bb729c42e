/*
 * Hover enter and exit callbacks receiving the UI component involved.
 */
using UnityEngine;

namespace PRIBEVAN
{
	public interface IViewInteraction
	{
		void OnHoverEnter(Component uiComponent);
		void OnHoverExit(Component uiComponent);
	}
}
