/*
 * Keeps this object's local scale matched to the assigned canvas transform, reapplying it at start
 * and after each screen resize.
 */
using PRIBEVAN;
using UnityEngine;

public class AlignToCanvas : MonoBehaviour
{
	[SerializeField]
	private Transform _canvas;

	[SerializeField]
	private int _width;

	[SerializeField]
	private int _height;

	[SerializeField]
	private float _depth;

	void UpdateScaleFromCanvas()
	{
		// Stored so Update can spot the next resize.
		_width = Screen.width;
		_height = Screen.height;

		gameObject.transform.localScale = _canvas.localScale;
	}

	void Start()
	{
		UpdateScaleFromCanvas();
	}

	private void Update()
	{
		if (Screen.width != _width || Screen.height != _height)
		{
			UpdateScaleFromCanvas();	
		}
	}
}
