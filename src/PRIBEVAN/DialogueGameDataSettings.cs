/*
 * Registers string-transform functions under single-character prefixes. Two dictionaries are kept
 * in step: _dataReplacerMethods holds the one-argument function, and _dataReplacer holds a
 * DataReplacer object that can also carry a two-argument MethodT2 and a parameter getter. Both add
 * paths go through the function overload, which rejects duplicate prefixes and rebuilds the cached
 * Keys array. Lookups of a missing prefix log an error and fall back to identity functions, except
 * GetDataReplacerObject, which returns null.
 */
using PRIBEVAN;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace PRIBEVAN
{
    public class DataReplacer
    {
        private DataReplacer() { }

        public DataReplacer(Func<string, string> replacerMethod)
        {
            Method = replacerMethod;
        }

        public DataReplacer(Func<string, string> replacerMethod, Func<string, string, string> replacerMethodT2)
        {
            Method = replacerMethod;
            MethodT2 = replacerMethodT2;
        }

        public void AddParameterGetter(Func<string, string, string> parameterGetter)
        {
            ParameterGetter = parameterGetter;
        }

        /// <summary>
        /// With no getter attached this returns an empty string instead of calling a null delegate.
        /// </summary>
        public string GetParameter(string key, string paramName)
        {
            if (ParameterGetter == null) { return string.Empty; }
            return ParameterGetter(key, paramName);
        }

        private Func<string, string, string> ParameterGetter { get; set; }
        public Func<string, string> Method { get; private set; }
        public Func<string, string, string> MethodT2 { get; private set; }
    }

    public class DialogueGameDataSettings
    {
        protected Dictionary<char, DataReplacer> _dataReplacer;
        protected Dictionary<char, Func<string, string>> _dataReplacerMethods;

        public char[] Keys => _keys;
        private char[] _keys = new char[0];

        public DialogueGameDataSettings()
        {
            _dataReplacer = new Dictionary<char, DataReplacer>();
            _dataReplacerMethods = new Dictionary<char, Func<string, string>>();
        }

        public void AddDataReplacer(char prefix, DataReplacer replacer)
        {
            // The inner overload adds a plain wrapper under the prefix. The indexer below then
            // swaps in the caller's object so its MethodT2 and getter are kept; an Add call would
            // fail here because the key already exists.
            AddDataReplacer(prefix, replacer.Method);

            _dataReplacer[prefix] = replacer;
        }

        public void AddDataReplacer(char prefix, Func<string, string> replacerMethod)
        {
            if (_dataReplacerMethods.ContainsKey(prefix))
            {
                Log.Error("Replacer", $"Dialogue data replacer already existed with prefix '{prefix}");
                return;
            }

            DataReplacer dataReplacer = new DataReplacer(replacerMethod);
            _dataReplacer.Add(prefix, dataReplacer);
            _dataReplacerMethods.Add(prefix, replacerMethod);

            // Rebuilt on every successful add, so Keys returns a fresh snapshot of the registered
            // prefixes.
            _keys = _dataReplacerMethods.Keys.ToArray();
        }

        public Func<string, string> GetDataReplacer(char key)
        {
            if (!_dataReplacerMethods.ContainsKey(key))
            {
                Log.Error("Replacer", $"Dialogue data replacer does not exist with key '{key}");
                // An identity function lets text pass through unchanged when the prefix is
                // unknown.
                return new Func<string, string>(DefaultReplacer);
            }

            return _dataReplacerMethods[key];
        }

        public Func<string, string, string> GetDataReplacerT2(char key)
        {
            if (!_dataReplacer.ContainsKey(key))
            {
                Log.Error("Replacer", $"Dialogue data replacer does not exist with key '{key}");
                return new Func<string, string, string>(DefaultReplacerT2);
            }

            // This is null for replacers registered through the function-only overload, since that
            // wrapper never sets MethodT2.
            return _dataReplacer[key].MethodT2;
        }

        public DataReplacer GetDataReplacerObject(char key)
        {
            if (!_dataReplacer.ContainsKey(key))
            {
                Log.Error("Replacer", $"Dialogue data replacer does not exist with key '{key}");
                return null;
            }

            return _dataReplacer[key];
        }

        private string DefaultReplacer(string str) { return str; }
        /// <summary>
        /// Returns the first argument and ignores the second.
        /// </summary>
        private string DefaultReplacerT2(string str, string str2) { return str; }

        public bool Exists(char prefix)
        {
            return _dataReplacerMethods.ContainsKey(prefix);
        }
    }
}
