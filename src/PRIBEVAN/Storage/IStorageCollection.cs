/*
 * Processable collections that list their entry names; the generic form returns values too.
 */
using Model;
using Newtonsoft.Json;
using UnityEngine;

namespace PRIBEVAN.Storage
{
    public interface IStorageCollection : IProcess
    {
        string[] GetNames();   
    }

    public interface IStorageCollection<TData> : IStorageCollection
    {
        TData[] GetValues();
    }
}
