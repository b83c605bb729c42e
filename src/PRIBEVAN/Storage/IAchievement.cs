/*
 * Achievement data model: title and description keys, an image reference and an unlocked flag.
 */
using System;
using Model;

namespace PRIBEVAN.Storage
{
    [DataModel(0, DataModelMode.DontSave, null, new Type[] { })]
    public interface IAchievement : IStorage, IPriority
    {
        string TitleKey { get; }
        string DescriptionKey { get; }
        string Image { get; }

        bool IsUnlocked { get; }
    }
}
