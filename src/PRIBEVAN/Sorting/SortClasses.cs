/*
 * Comparers for sorting: transforms and game objects nearest the world origin come first, raycast
 * hits nearest first, named items by Name, and prioritised items from highest Priority to lowest.
 */
using System.Collections.Generic;
using PRIBEVAN.Storage;
using UnityEngine;

namespace PRIBEVAN.Sorting
{
    public class SortTransformByDistance : IComparer<Transform>
    {
        public int Compare(Transform transform, Transform other)
        {
            // Squared lengths keep the same order as true distances without square roots; (3,4,0)
            // gives 25 and (0,0,6) gives 36, so the first sorts earlier.
            var diff = transform.position.sqrMagnitude - other.position.sqrMagnitude;
            // Two transforms whose squared distances from the origin differ by less than float.Epsilon compare as equal.
            if (Mathf.Abs(diff) < float.Epsilon) return 0;
            return diff < 0 ? -1 : (diff > 0 ? 1 : 0);
        }
    }

    public class SortGameObjectByDistance : IComparer<GameObject>
    {
        public int Compare(GameObject gameObject, GameObject other)
        {
            var diff = gameObject.transform.position.sqrMagnitude - other.transform.position.sqrMagnitude;
            // Two objects whose squared distances from the origin differ by less than float.Epsilon compare as equal.
            if (Mathf.Abs(diff) < float.Epsilon) return 0;
            return diff < 0 ? -1 : (diff > 0 ? 1 : 0);
        }
    }
    
    public class SortRaycastHitByDistance : IComparer<RaycastHit>
    {
        public int Compare(RaycastHit hit, RaycastHit other)
        {
            return hit.distance.CompareTo(other.distance);
        }
    }

    public class SortByName<TNamed> : IComparer<TNamed> where TNamed : class, INamed
    {
        public int Compare(TNamed namedItem, TNamed otherNamedItem)
        {
            // string.Compare is culture-sensitive and treats a null Name as less than any string.
            return string.Compare(namedItem.Name, otherNamedItem.Name);
        }
    }

    public class SortByPriority<PrioritisedType> : IComparer<PrioritisedType> where PrioritisedType : class, IPriority
    {
        public int Compare(PrioritisedType priority, PrioritisedType otherPriority)
        {
            if (priority.Priority == otherPriority.Priority) return 0;
            // A lower first priority returns 1 and places that item after the other, which gives
            // descending order.
            return (priority.Priority < otherPriority.Priority) ? 1 : -1;
        }
    }
}
