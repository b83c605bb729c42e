/*
 * Rules are named, processable objects marked atomic, composite or template by a settable
 * RuleType.
 */
using JetBrains.Annotations;
using Model;
using Newtonsoft.Json;
using UnityEngine;

namespace PRIBEVAN.Storage
{
    public enum RuleType
    {
        Atomic,
        Composite,
        Template
    }

    public interface IRule : INamed, IProcess
    {
        RuleType RuleType { get; set; }
    }
}
