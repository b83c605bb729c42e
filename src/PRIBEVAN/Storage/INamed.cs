/*
 * Small contracts for objects carrying a settable name, a nice name or an integer order.
 */
using JetBrains.Annotations;
using Model;
using Newtonsoft.Json;
using UnityEngine;

namespace PRIBEVAN.Storage
{
    public interface INamed
    {
        string Name { get; set;  }
    }

    public interface INicelyNamed
    {
        string NiceName { get; set; }
    }

    public interface IOrdered
    {
        int Order { get; set; }
    }
}
