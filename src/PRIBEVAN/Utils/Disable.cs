/*
 * Chooses whether to disable a whole GameObject or only a Behaviour.
 */
using UnityEngine;

namespace PRIBEVAN.Utils
{
    public enum Disable
    {
        GameObject,
        Behaviour
    }
}
