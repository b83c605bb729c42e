using System;
using UnityEngine;

namespace Audio
{
    /// <summary>
    /// <see cref="AudioEventAttributeDrawerUIE"/>
    /// <para>Can be used in conjuction with <see cref="PRIBEVAN.MinMaxAttribute"/>
    /// </para>
    /// </summary>
    [AttributeUsage( AttributeTargets.Field, AllowMultiple = false )]
    public class AudioEventAttribute : PropertyAttribute
    {
    }
}
