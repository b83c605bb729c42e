using DG.Tweening;
using UnityEngine;

/// <summary>
/// Moves both cubes the same way, once through a tweener and once through the generic setter.
/// </summary>
public class Basics : MonoBehaviour
{
    public Transform cubeA;
    public Transform cubeB;

    void Start()
    {
        // Init must run before the tweens: safe mode on, recycling off, only errors logged.
        DOTween.Init(recycleAllByDefault: false, useSafeMode: true, logBehaviour: LogBehaviour.ErrorsOnly);

        // Example of how you can directly access settings and values of a tweener instance
        cubeA.DOMove(new Vector3(-2, 2, 0), 1)
            .SetRelative()
            .SetLoops(-1, LoopType.Yoyo);
        
		// Perform the same tween, but with distributed settings and a value of choice via a generic DOTween.To method
		DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1)
			.SetRelative()
			.SetLoops(-1, LoopType.Yoyo);
	}
}
