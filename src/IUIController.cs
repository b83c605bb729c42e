using UnityEngine;

/// <summary>
/// Despite its name this is a class, with empty Start and Update.
/// </summary>
public class IUIController : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
