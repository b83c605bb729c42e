/*
 * Plain attribute data: a base type, a matching string and excluded types.
 */
using System;
using UnityEngine;

namespace PRIBEVAN
{
    public class TypeAttribute : BaseAttribute
    {
        public Type SubTypeOf;
        public string Matching;
        public ExcludeType ExcludeTypes;
    }
}
