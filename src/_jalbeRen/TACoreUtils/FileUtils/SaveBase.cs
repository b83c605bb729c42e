/*
 * Queues save requests per slot and file and hands them in slot batches to a subclass that
 * implements the abstract storage calls; it also turns a string-to-string dictionary into bytes
 * and back. SaveFile only enqueues, replacing queued data for the same slot and file. OnUpdate
 * must be called repeatedly: it initializes the backend when not ready, lets it update, then
 * drains the queue one slot at a time through inner_PreSaveFile, inner_SaveFile and
 * inner_PostSaveFile. While m_IssuedSuspend is set, new saves are dropped once the queue is empty,
 * and OnUpdate ends with FreeResources. SaveData joins its entries into one separator-delimited
 * string, writes it with BinaryFormatter, and parses it back on import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace _jalbeRen.TACoreUtils.FileUtils
{
    public abstract class SaveBase
    {




        /// <summary>
        /// One queued write; SaveFile keeps at most one per slot and file pair, so data holds
        /// whatever was passed last.
        /// </summary>
        protected class SaveOperation
        {
            public string slot;
            public string file;
            public byte[] data;
            public Action action;
        }

        /// <summary>
        /// Pending writes in request order; OnUpdate removes an entry right after handing it to
        /// inner_SaveFile.
        /// </summary>
        protected List<SaveOperation> m_saveOpQueue = new List<SaveOperation>();
        /// <summary>
        /// Looked up by file name alone in GetLoadedData, so the slot is not part of the key.
        /// </summary>
        protected Dictionary<string, byte[]> m_loadedData = new Dictionary<string, byte[]>();
        /// <summary>
        /// Holds the indices of one slot's files per batch; it grows when more files are queued
        /// than it can hold.
        /// </summary>
        private int[] indices = new int[32];

        /// <summary>
        /// Read by AllSavesFinished together with the queue length; none of the methods here change
        /// it.
        /// </summary>
        public int m_pendingSaves;
        public int m_pendingLoads;
        /// <summary>
        /// When set, SaveFile refuses new work once the queue is empty, and every OnUpdate ends
        /// with FreeResources.
        /// </summary>
        protected bool m_IssuedSuspend;
        public bool m_ReadyToSuspend;

        public Action OnSuspend;
        public Action OnResume;

        public abstract void Initialize();

        public abstract string[] ListSlots();
        public abstract string[] ListFiles(string slot);

        public abstract byte[] BlockingLoadFile(string slot, string file);
        public abstract bool LoadFiles(string slot, string[] files, Action<bool> on_load);

        public abstract void FreeResources();

        protected abstract void inner_PreSaveFile(string slot);
        protected abstract void inner_SaveFile(SaveOperation saveOp);
        protected abstract void inner_PostSaveFile();
        protected abstract void inner_OnUpdate();

        public abstract bool inner_IsReady();
        /// <summary>
        /// Separate from inner_IsReady: here it only decides whether FileExists logs an error, and
        /// ResetIsReady clears it.
        /// </summary>
        protected bool IsReady { get; set; }
        public void ResetIsReady()
        {
            IsReady = false;
        }

        /// <summary>
        /// Only enqueues; nothing is written until OnUpdate runs with the backend ready. The array
        /// is kept by reference, so changing it before the flush changes what is written.
        /// </summary>
        public void SaveFile(string slot, string file, byte[] data)
        {
            // After a suspend request, saves are still accepted while older ones wait in the
            // queue, so they go out in the same flush; with an empty queue the request is dropped.
            if (m_IssuedSuspend && m_saveOpQueue.Count == 0)
                return;

            if (!inner_IsReady())
                Initialize();

            // A repeat of a queued slot and file replaces its data and keeps its queue position,
            // e.g. saving slot A file x with d1 then d2 before an update writes only d2.
            foreach (var op in m_saveOpQueue)
            {
                if (op.slot == slot && op.file == file)
                {
                    op.data = data;
                    return;
                }
            }
            m_saveOpQueue.Add(new SaveOperation()
            {
                slot = slot,
                file = file,
                data = data,
            });
        }
        
        /// <summary>
        /// Compares names exactly and case-sensitively against ListFiles; a null list counts as not
        /// found and is logged as an error only while IsReady is false.
        /// </summary>
        public virtual bool FileExists(string slot, string file)
        {
            var files = ListFiles(slot);
            if (files is null)
            {
                if (!IsReady)
                    Debug.LogError("SaveBase.FileExists called before SaveBase is ready!");
                return false;
            }
            foreach (var f in files)
            {
                if (f.Equals(file))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True only when nothing is queued and m_pendingSaves is back at zero.
        /// </summary>
        public bool AllSavesFinished()
        {
            return m_pendingSaves == 0 && m_saveOpQueue.Count == 0;
        }

        /// <summary>
        /// Returns null for any file name not present in m_loadedData.
        /// </summary>
        public byte[] GetLoadedData(string file)
        {
            if (!m_loadedData.TryGetValue(file, out var loaded)) return null;
            return loaded;
        }

        public void OnUpdate()
        {
            if (!inner_IsReady())
                Initialize();

            inner_OnUpdate();

            // only listen to these if the platform calls it ready
            // because some platform need to wait for a callback before
            // issuing any save operations.
            if (inner_IsReady())
            {
                while (m_saveOpQueue.Count > 0)
                {
                    // Each pass takes the slot of the first queued entry and gathers the indices
                    // of all its entries in ascending order, so one Pre/Post pair wraps every file
                    // of that slot.
                    var slotStart = m_saveOpQueue[0].slot;
                    int slotFileCount = 0;
                    if (indices.Length < m_saveOpQueue.Count)
                        indices = new int[m_saveOpQueue.Count];
                    for (int i = 0; i < m_saveOpQueue.Count; i++)
                    {
                        if (m_saveOpQueue[i].slot == slotStart)
                        {
                            indices[slotFileCount++] = i;
                        }
                    }
                    inner_PreSaveFile(slotStart);
                    // Walks the indices from last to first so each RemoveAt only shifts entries
                    // after those still to be removed. Example: queue [A/x, B/y, A/z] gives
                    // indices [0, 2]; A/z then A/x are saved, leaving [B/y] for the next pass.
                    // Within a slot, files reach inner_SaveFile in reverse queue order.
                    for (int i = slotFileCount - 1; i >= 0; i--)
                    {
                        inner_SaveFile(m_saveOpQueue[indices[i]]);
                        m_saveOpQueue.RemoveAt(indices[i]);
                    }
                    inner_PostSaveFile();
                }
            }

            // Runs after the flush, so when the backend is ready, saves queued before the suspend
            // are handed over first.
            if(m_IssuedSuspend)
            {
                FreeResources();
            }
        }


    }
    
    /// <summary>
    /// Flat string store; keys and values must not contain 'º' or '|', or ImportBinary splits them
    /// wrongly.
    /// </summary>
    [Serializable]
    public class SaveData
    {

        public Dictionary<string, string> m_saveData = new Dictionary<string, string>();
        [SerializeField] private const char m_sequenceSeparator = 'º';
        [SerializeField] private const char m_keyValueSeparator = '|';

        // The payload is a plain string, so no object type may be resolved while reading it.
        private sealed class NoTypesBinder : SerializationBinder
        {
            /// <summary>
            /// Any type lookup throws, which aborts ImportBinary before m_saveData is replaced,
            /// leaving the old entries.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                throw new SerializationException("Unexpected type in save data: " + typeName);
            }
        }

        /// <summary>
        /// Example: {hp: 10, lvl: 3} becomes "hp|10ºlvl|3", ordered as the dictionary enumerates,
        /// and that string is what BinaryFormatter writes; an empty dictionary writes an empty
        /// string.
        /// </summary>
        public byte[] GenerateBinary()
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                var data = string.Join(m_sequenceSeparator.ToString(), m_saveData
                                        .Select(x => String.Format("{0}{1}{2}",
                                                                   x.Key,
                                                                   m_keyValueSeparator.ToString(),
                                                                   x.Value)));

                binaryFormatter.Serialize(memoryStream, data);
                return memoryStream.ToArray();
            }
        }

        public void ImportBinary(byte[] data)
        {
            string serializedPayload = "";
            // Deserialize SaveData from the byte array
            using (MemoryStream memoryStream = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Binder = new NoTypesBinder();
                // Write data to the memory stream
                memoryStream.Write(data, 0, data.Length);
                // Reset the position to the beginning of the stream
                memoryStream.Seek(0, SeekOrigin.Begin);
                // Deserialize SaveData
                serializedPayload = (string)binaryFormatter.Deserialize(memoryStream);
            }

            // Replaced outright, so entries absent from the payload are gone, and an empty payload
            // leaves an empty dictionary.
            m_saveData = new Dictionary<string, string>();

            if (serializedPayload != "" && serializedPayload != null)
            {
                var sequenceStrings = serializedPayload.Split(m_sequenceSeparator);
                for(int i = 0; i < sequenceStrings.Length; i++)
                {
                    var pair = sequenceStrings[i].Split(m_keyValueSeparator);
                    // An entry with no '|' or with more than one is logged and skipped, e.g.
                    // "a|b|c" splits into three parts; "k|" passes with an empty value.
                    if (pair.Length != 2)
                    {
                        Debug.LogError("Value is not of the right size: " + sequenceStrings[i]);
                        continue;
                    }
                    // Add throws on a repeated key, which stops the import partway with the
                    // earlier entries already added.
                    m_saveData.Add(pair[0], pair[1]);
                }
            }
        }
    }
}
