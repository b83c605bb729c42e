/*
 * When run, copies a target transform's world position and rotation, and its local scale, onto
 * this command's object.
 */
using PRIBEVAN.Commands;
using UnityEngine;

namespace PRIBEVAN
{
    public class SnapTransformTriggerable : AbstractTriggerableCommand
    {
        private Transform _targetTransform;

        public SnapTransformTriggerable(Transform targetTransform):base(null)
        {
            _targetTransform = targetTransform;
        }

        protected override void RunInternal()
        {
            Transform objectTransform = gameObject.transform;

            objectTransform.position = _targetTransform.position;
            objectTransform.rotation = _targetTransform.rotation;
            // Local scale is copied as it is, so under parents with different scales the world
            // sizes still differ.
            objectTransform.localScale = _targetTransform.localScale;
        }
    }
}
