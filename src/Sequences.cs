using DG.Tweening;
using UnityEngine;

public class Sequences : MonoBehaviour
{
    public Transform target;
    
    /// <summary>
    /// Duration() is 2 when read (1 + 1; Join adds none), so the X move spans the whole sequence.
    /// Four yoyo loops end back at the start.
    /// </summary>
    void Start()
    {
        // Create your sequence
        Sequence s = DOTween.Sequence();
        // Add a movement tween at the beginning
        s.Append(target.DOMoveY(2, 1));
        // Add a rotation tween as soon as the previous one is finished
        s.Join(target.DORotate(new Vector3(0, 135, 0), 1));
        // Add a scale tween after the previous ones
        s.Append(target.DOScaleY(0.2f, 1));
        // Insert a movement tween at time 0, together with the first one
        s.Insert(0, target.DOMoveX(4, s.Duration()).SetRelative());
        // Loop the entire sequence 4 times yoyo style
        s.SetLoops(4, LoopType.Yoyo);
    }
}
