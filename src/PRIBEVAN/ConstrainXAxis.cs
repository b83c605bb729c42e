/*
 * Every LateUpdate, zeroes the x component of this object's rotation quaternion, keeping y, z and
 * w.
 */
using UnityEngine;

namespace PRIBEVAN {
    public class ConstrainXAxis : MonoBehaviour {
        public void LateUpdate() {
            Quaternion r = this.transform.rotation;
            this.transform.rotation = new Quaternion(0, r.y, r.z, r.w);
        }
    }

}
