/*
 * Serializable abstract pair holding one key and one reference-type value, both set by its
 * constructor.
 */
using System;
using UnityEngine;

[System.Serializable]
public abstract class DictionaryContent<TKey, TValue> where TValue : class
{
    public TKey key = default(TKey);
    public TValue value;

    public DictionaryContent(TKey key, TValue value) {
       this.key = key;
       this.value = value;
   }
}
