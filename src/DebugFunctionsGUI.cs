using UnityEngine;

public class DebugFunctionsGUI : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
	void OnGUI()
	{
		int yOffset = 10;
		foreach (var keypair in DebugFunctions.Functions)
		{
			// Buttons form one row at y 50, stepping right 120 px from x 10.
			if (GUI.Button(new Rect(yOffset, 50, 100, 50), keypair.identifier))
			{
				keypair.function();
			}
			yOffset += 120;
		}
	}
}
