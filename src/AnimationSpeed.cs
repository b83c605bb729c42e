using UnityEngine;
using System;

[Serializable]
public class AnimationSpeed : MonoBehaviour
{
    [SerializeField] public string animationName = "Clip001";
    public float speed = 1;

    // Start is called before the first frame update
    void Start()
    {
        // Needs an Animation component holding a clip with this name; otherwise the lookup fails
        // when Start runs.
        GetComponent<Animation>()[animationName].speed = speed;
    }
}
