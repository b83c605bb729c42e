/*
 * Persistent singleton that holds the game's key-value save data as strings in memory and moves it
 * to disk through a TASaveStandAlone controller. Awake resets the data and creates the controller.
 * Start waits for the controller to report ready and then loads the default file. Update must keep
 * ticking the controller, because load completion is only reported from its per-frame update.
 * Typed getters parse the stored strings and fall back to a default, setters store ToString
 * output, and nothing reaches disk until Save is called.
 */
using System;
using UnityEngine;
using _jalbeRen.TACoreUtils.Core;

namespace _jalbeRen.TACoreUtils.FileUtils
{
    public class TAFileUtils : PersistentSingleton<TAFileUtils>
    {
        /// <summary>
        /// When false, the controller is created but not initialized until OnManualActivation runs.
        /// </summary>
        [SerializeField] protected bool m_auto_initialize = true;
        /// <summary>
        /// When false, Start returns at once and Load must be called by hand.
        /// </summary>
        [SerializeField] protected bool m_auto_load = true;
        [SerializeField] string m_fileName = "TASavegame";
        [SerializeField] string m_slotName = "TASaveSlot";

        bool m_isLoaded;

        SaveData m_data = new SaveData();

        SaveBase m_save_controller;

        #region -------------------- Properties --------------------

        public SaveBase SaveController
        {
            get { return m_save_controller; }
        }
        
        #endregion

        public bool IsInitialized()
        {
            // Ready means the controller exists and reports ready; with TASaveStandAlone that
            // holds as soon as the controller exists.
            return (m_save_controller != null && m_save_controller.inner_IsReady());
        }

        public bool IsLoaded()
        {
            return m_isLoaded;
        }

        public void ResetLoadedFlag()
        {
            m_isLoaded = false;
        }

        public string GetFileName()
        {
            return m_fileName;
        }

        public string GetDirName()
        {
            var stringResult = "saveData/";

            // Gives one directory per Steam account, e.g. an ID of 123 yields "saveData/123".
            var id = Steamworks.SteamUser.GetSteamID();
            stringResult += id.m_SteamID.ToString();

            return stringResult;
        }

        protected override void Awake()
        {
            base.Awake();
            // OnReset runs before Initialize, so on the first Awake the controller is still null
            // and only the data and load flag are reset.
            OnReset();
            Initialize();
        }

        protected System.Collections.IEnumerator Start()
        {
            if (!m_auto_load)
                yield break;

            yield return new WaitUntil(() => IsInitialized());
            Load();
        }

        public void Initialize()
        {
            // Each call replaces the controller with a fresh one, so loads or saves queued on the
            // previous one are no longer ticked by Update.
            m_save_controller = new TASaveStandAlone();

            if (m_auto_initialize)
            {
                m_save_controller.Initialize();
            }
        }
        
        public void OnManualActivation()
        {
            // Does not check m_save_controller, so Initialize must have run first.
            m_save_controller.Initialize();
        }

        public void OnReset()
        {
            m_data = new SaveData();

            if (m_save_controller != null)
                m_save_controller.ResetIsReady();

            m_isLoaded = false;
        }

        protected void Update()
        {
            // Drives the controller's async work; without it the load callback never fires and
            // IsLoaded stays false.
            if (m_save_controller != null)
                m_save_controller.OnUpdate();
        }

        public int Exists()
        {
            return Exists(m_fileName);
        }

        public int Exists( string fileName)
        { 
            return 0; 
        }

        public void Save()
        {
            Save(m_fileName, m_slotName);
        }

        public void Save(string fileName)
        {
            Save(fileName, m_slotName);
        }

        public void Save(string fileName, string slotName)
        {
            // A null or not-ready controller makes Save a silent no-op; the ?? false turns a null
            // result into false.
            if (m_save_controller?.inner_IsReady() ?? false)
            {
                // The whole in-memory store is serialized each time, not just the changed keys.
                byte[] bytes = m_data.GenerateBinary();

                m_save_controller.SaveFile(slotName, fileName, bytes);
            }
        }

        public void Load()
        {
            Load(m_fileName, m_slotName);
        }

        public void Load(string fileName)
        {
            Load(fileName, m_slotName);
        }

        public void Load(string fileName, string slotName)
        {
            // Loading is asynchronous: this returns at once, and OnFileLoaded runs later from
            // Update once the read finishes.
            m_save_controller.LoadFiles(slotName, new string[] { fileName }, (bool b) => {
                this.OnFileLoaded(b, fileName);
            });
        }

        #region Events

        void OnFileLoaded(bool result, string fileName)
        {
            // The result flag is not consulted; data is imported only when bytes came back, so a
            // missing file leaves the current store in place but still marks it loaded.
            var bytes = m_save_controller.GetLoadedData(fileName);
            if (bytes != null)
            {
                m_data.ImportBinary(bytes);
            }
            bytes = null;
            m_isLoaded = true;
        }

        #endregion Events

        public bool HasKey(string key)
        {
            return m_data.m_saveData.ContainsKey(key);
        }

        public void DeleteKey(string key)
        {
            if (m_data.m_saveData.ContainsKey(key))
            {
                m_data.m_saveData.Remove(key);
            }
        }

        public void DeleteAll()
        {
            m_data.m_saveData.Clear();
        }

        public bool GetBool(string key, bool default_value)
        {
            if (m_data.m_saveData.ContainsKey(key))
            {
                try
                {
                    // A stored "NaN" is swapped for the default's text, so it parses back to the
                    // default; any parse failure, such as "abc" for a bool, also returns the
                    // default.
                    return bool.Parse(m_data.m_saveData[key] == "NaN" ? default_value.ToString() : m_data.m_saveData[key]);
                }
                catch (Exception)
                {
                    return default_value;
                }
            }
            return default_value;
        }

        public int GetInt(string key, int default_value)
        {
            if (m_data.m_saveData.ContainsKey(key))
            {
                try
                {
                    // Same fallback as GetBool: for example, "12x" or a value past int range
                    // throws inside Parse and yields default_value.
                    return int.Parse(m_data.m_saveData[key] == "NaN" ? default_value.ToString() : m_data.m_saveData[key]);
                }
                catch (Exception)
                {
                    return default_value;
                }
            }
            return default_value;
        }

        public long GetLong(string key, long default_value)
        {
            if (m_data.m_saveData.ContainsKey(key))
            {
                try
                {
                    return long.Parse(m_data.m_saveData[key] == "NaN" ? default_value.ToString() : m_data.m_saveData[key]);
                }
                catch (Exception)
                {
                    return default_value;
                }
            }
            return default_value;
        }

        public float GetFloat(string key, float default_value)
        {
            if (m_data.m_saveData.ContainsKey(key))
            {
                try
                {
                    return float.Parse(m_data.m_saveData[key] == "NaN" ? default_value.ToString() : m_data.m_saveData[key]);
                }
                catch (Exception)
                {
                    return default_value;
                }
            }
            return default_value;
        }

        public string GetString(string key, string default_value)
        {
            if (m_data.m_saveData.ContainsKey(key))
            {
                try
                {
                    // Returns the raw text, "NaN" included, with no conversion.
                    return m_data.m_saveData[key];
                }
                catch (Exception)
                {
                    return default_value;
                }
            }
            return default_value;
        }

        public void SetLong(string key, long new_value)
        {
            SetValue(key, new_value.ToString());
        }

        public void SetInt(string key, int new_value)
        {
            SetValue(key, new_value.ToString());
        }

        public void SetFloat(string key, float new_value)
        {
            SetValue(key, new_value.ToString());
        }

        public void SetString(string key, string new_value)
        {
            SetValue(key, new_value);
        }

        public void SetBool(string key, bool new_value)
        {
            // Stores "True" or "False", which bool.Parse in GetBool reads back.
            SetValue(key, new_value.ToString());
        }

        void SetValue(string key, string new_value)
        {
            // Overwrites an existing key or adds a new one; the change lives only in memory until
            // Save.
            if (m_data.m_saveData.ContainsKey(key))
            {
                m_data.m_saveData[key] = new_value;
                return;
            }
            m_data.m_saveData.Add(key, new_value);

        }

        public string ObjectToString(System.Object obj)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(ms, obj);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public System.Object StringToObject(string base64String)
        {
            byte[] bytes = Convert.FromBase64String(base64String);
            using (var ms = new System.IO.MemoryStream(bytes, 0, bytes.Length))
            {
                ms.Write(bytes, 0, bytes.Length);
                ms.Position = 0;
                var obj = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(ms);
                return obj;
            }
        }

    }
}
