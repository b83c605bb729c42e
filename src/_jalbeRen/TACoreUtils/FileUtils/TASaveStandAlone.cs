/*
 * Save backend that stores each slot as a folder under the persistent data path, with each file
 * inside it. Loads and saves start async FileStream reads or writes, which are grouped into
 * AsyncTaskPack objects. inner_OnUpdate must be ticked every frame to close finished streams, fire
 * the load callback and lower the pending-save count. Loaded bytes land in the inherited
 * m_loadedData map, keyed by file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace _jalbeRen.TACoreUtils.FileUtils
{
    public class TASaveStandAlone : SaveBase
    {
        private const string DEF_FILE_NAME = "jalvaTec_Studio_Save.ta";

        List<AsyncTaskPack> m_asyncPacks = new List<AsyncTaskPack>();

        private string GetPath(string slot, string file)
        {
            // E.g. slot "TASaveSlot" and file "TASavegame" give
            // <persistentDataPath>/SaveFiles/TASaveSlot/TASavegame.
            return GetPath(slot) + file;
        }

        private string GetPath(string slot)
        {
            return GetBasePath() + slot + "/";
        }

        private string GetBasePath()
        {
            return Application.persistentDataPath + "/SaveFiles/";
        }

        public override void Initialize()
        {
        }

        public override bool inner_IsReady()
        {
            // Always ready, as Initialize has no setup to wait for.
            return true;
        }

        public override bool LoadFiles(string slot, string[] blobs, Action<bool> on_load)
        {
            string path = GetPath(slot);

            AsyncTaskPack tp = new AsyncTaskPack();
            tp.isSave = false;
            tp.onEnd = on_load;

            foreach (var f in blobs)
            {
                // Missing files are skipped, so a pack can end up with no tasks and then completes
                // on the next update.
                if (File.Exists(path + f))
                {
                    FileStream fs = File.Open(path + f, FileMode.Open);
                    // The buffer is stored before the read starts, so the map holds a full-size
                    // array that is only filled once the task completes.
                    m_loadedData[f] = new byte[fs.Length];
                    Task task = fs.ReadAsync(m_loadedData[f], 0, (int)fs.Length);
                    tp.Add(task, fs);
                }
            }
            m_asyncPacks.Add(tp);

            return true;
        }

        public override byte[] BlockingLoadFile(string slot, string filename)
        {
            string path = GetPath(slot);

            if (File.Exists(path + filename))
            {
                return File.ReadAllBytes(path + filename);
            }
            return null;
        }

        /// <summary>
        /// Shared between inner_PreSaveFile, inner_SaveFile and inner_PostSaveFile, so PreSave must
        /// run first or inner_SaveFile hits a null pack.
        /// </summary>
        AsyncTaskPack savepack;

        protected override void inner_PreSaveFile(string slot)
        {
            savepack = new AsyncTaskPack();
            savepack.isSave = true;
        }

        protected override void inner_SaveFile(SaveOperation saveOp)
        {
            string path = GetPath(saveOp.slot);

            CheckDirExists(path);
            // FileMode.Create truncates an existing file, so the old contents are gone as soon as
            // the write begins.
            FileStream fs = File.Open(path + saveOp.file, FileMode.Create);
            Task t = fs.WriteAsync(saveOp.data, 0, saveOp.data.Length);
            savepack.Add(t, fs);
        }

        protected override void inner_PostSaveFile()
        {
            // The pending count rises once per save pack, not once per file, and falls when
            // inner_OnUpdate retires the pack.
            m_pendingSaves++;

            m_asyncPacks.Add(savepack);
        }

        private static void CheckDirExists(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public override void FreeResources()
        {
        }

        protected override void inner_OnUpdate()
        {
            // Iterates backwards so RemoveAt does not skip the next pack.
            for (int i = m_asyncPacks.Count - 1; i >= 0; --i)
            {
                if (m_asyncPacks[i].Update())
                {
                    // onEnd gets true regardless of task outcome; save packs have no onEnd, so for
                    // them the call does nothing.
                    m_asyncPacks[i].onEnd?.Invoke(true);
                    if (m_asyncPacks[i].isSave) m_pendingSaves--;
                    m_asyncPacks.RemoveAt(i);
                }
            }
        }

        public override string[] ListSlots()
        {
            string basepath = GetBasePath();

            if (!Directory.Exists(GetBasePath()))
            {
                return new string[] { };
            }

            string[] paths = Directory.GetDirectories(basepath);

            for (int i = 0; i < paths.Length; ++i)
            {
                // Strips the base path prefix, e.g. ".../SaveFiles/TASaveSlot" becomes
                // "TASaveSlot".
                paths[i] = paths[i].Substring(basepath.Length);
            }

            return paths;
        }

        public override string[] ListFiles(string slot)
        {
            if (!Directory.Exists(GetBasePath()))
            {
                return new string[] { };
            }

            string path = GetPath(slot);

            if (!Directory.Exists(path))
            {
                return new string[] { };
            }

            string[] files = Directory.GetFiles(path);

            for (int i = 0; i < files.Length; ++i)
            {
                files[i] = files[i].Substring(path.Length);
            }

            return files;
        }

        class AsyncTaskPack
        {
            public List<Task> tasklist = new List<Task>();
            public List<FileStream> filelist = new List<FileStream>();
            public bool isSave;
            public Action<bool> onEnd;

            public void Add(Task t, FileStream f)
            {
                tasklist.Add(t);
                filelist.Add(f);
            }

            public bool Update()
            {
                for (int i = tasklist.Count - 1; i >= 0; --i)
                {
                    // RanToCompletion, Canceled and Faulted all satisfy this comparison, so failed
                    // tasks count as finished and their streams are closed too.
                    if (tasklist[i].Status >= TaskStatus.RanToCompletion)
                    {
                        // The task and stream lists share indices, so both are removed at i
                        // together to stay aligned.
                        tasklist.RemoveAt(i);
                        filelist[i].Close();
                        filelist.RemoveAt(i);
                    }
                }
                if (tasklist.Count == 0) return true;
                return false;
            }
        }
    }
}
