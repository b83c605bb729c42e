/*
 * Kinds of save entry: game save, autosave, chapter save and DUMP.
 */
using UnityEngine;

namespace Partner
{
    public enum SaveEntryType
    {
        GameSave,
        GameAutosave,
        ChapterSave,
        DUMP
    }
}
