using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; attaching it adds no behaviour yet.
/// </summary>
public class UIController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
