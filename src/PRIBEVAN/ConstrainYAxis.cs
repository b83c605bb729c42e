/*
 * Every LateUpdate, zeroes the y component of this object's rotation quaternion, keeping x, z and
 * w.
 */
using UnityEngine;

namespace PRIBEVAN {
    public class ConstrainYAxis : MonoBehaviour {
        public void LateUpdate() {
            Quaternion r = this.transform.rotation;
            this.transform.rotation = new Quaternion(r.x, 0, r.z, r.w);
        }
    }

}
