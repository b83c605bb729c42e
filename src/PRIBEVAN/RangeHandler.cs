/*
 * A trigger that sends EnteredRange or ExitedRange packets when an object enters or leaves it.
 * Each packet carries that object and this handler to the configured GameObject and its
 * descendants.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace PRIBEVAN
{
    public class RangeHandler : TriggerHandler
    {
        [Space]
        [Header("Messaging")]

        [FormerlySerializedAs("_specificGameObject")]
        [SerializeField]
        private GameObject _alertHierarchy;

        /// <summary>
        /// Returns whatever GameObject was assigned in the inspector.
        /// </summary>
        public GameObject GetDispatchTarget() => _alertHierarchy;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnter(GameObject gameObject)
        {
            Message.DispatchPacketToMany(GetDispatchTarget().GetSelfAndChildren(true, false), new EnteredRange(gameObject, this));
        }

        protected override void OnExit(GameObject gameObject)
        {
            Message.DispatchPacketToMany(GetDispatchTarget().GetSelfAndChildren(true, false), new ExitedRange(gameObject, this));
        }
    }
}
