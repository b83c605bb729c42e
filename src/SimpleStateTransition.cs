using UnityEngine;

/// <summary>
/// Empty component; Start and Update currently do nothing when attached.
/// </summary>
public class SimpleStateTransition : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
