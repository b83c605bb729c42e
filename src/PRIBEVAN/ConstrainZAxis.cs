/*
 * Every LateUpdate, zeroes the z component of this object's rotation quaternion, keeping x, y and
 * w.
 */
using UnityEngine;

namespace PRIBEVAN {
    public class ConstrainZAxis : MonoBehaviour {
        public void LateUpdate() {
            Quaternion r = this.transform.rotation;
            this.transform.rotation = new Quaternion(r.x, r.y, 0, r.w);
        }
    }

}
