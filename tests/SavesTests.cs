/*
 * Checks persistence: the key-value save file in TAFileUtils, the AppSettings player prefs layered
 * on it, the SaveManifest save slots, and SaveUtil serialization. Persistence is shown by starting
 * again over World.PersistentPath. SaveAndRestart saves, waits until AllSavesFinished, and then
 * starts over the same folder. Start also refreshes the SaveManifest cache so each start reads the
 * manifest from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using _jalbeRen.TACoreUtils.FileUtils;
using Partner;
using PRIBEVAN;
using PRIBEVAN.Storage;
using UnityEngine;
using Xunit;

public class SavesTests
{
    /// <summary>
    /// Deserializing into a List&lt;ISaveData&gt; and casting the first item to Progress only works
    /// if the serializer keeps the concrete type of each entry.
    /// </summary>
    public class Progress : ISaveData
    {
        public int Chapter;
        public Dictionary<string, float> Stats;
    }

    /// <summary>Starts the game (over the given persistent folder, as a restart) and waits for the save file to load.</summary>
    static TAFileUtils Start(string path = null)
    {
        World.Start(path);
        SaveManifest.RefreshCache(); // a new process holds no cached manifest
        return TAFileUtils.Instance;
    }

    static TAFileUtils SaveAndRestart(TAFileUtils files)
    {
        // The test asserts that all saves finish while files are worked on. A restart before that
        // point could read a partly written file.
        files.Save();
        Assert.True(World.RunWhileFilesWork(files.SaveController.AllSavesFinished));
        return Start(World.PersistentPath);
    }

    [Fact]
    public void SaveFileValuesSurviveARestart()
    {
        var files = Start();
        files.SetInt("int", 3);
        files.SetFloat("float", 1.5f);
        files.SetBool("bool", true);
        files.SetString("string", "hi");
        // 1L << 40 is 1,099,511,627,776, which is out of int range, so reading it back exact shows
        // the full 64 bits are stored.
        files.SetLong("long", 1L << 40);
        // The key is deleted before the save, so it must be absent after the restart.
        files.SetInt("gone", 1);
        files.DeleteKey("gone");
        files = SaveAndRestart(files);

        // The save file is expected at SaveFiles/TASaveSlot/TASavegame under the persistent
        // folder.
        Assert.True(File.Exists(Path.Combine(World.PersistentPath, "SaveFiles", "TASaveSlot", "TASavegame")));
        Assert.Equal(3, files.GetInt("int", 0));
        Assert.Equal(1.5f, files.GetFloat("float", 0));
        Assert.True(files.GetBool("bool", false));
        Assert.Equal("hi", files.GetString("string", null));
        Assert.Equal(1L << 40, files.GetLong("long", 0));
        Assert.False(files.HasKey("gone"));
    }

    /// <summary>
    /// A fresh folder starts with no keys. Reading the string "abc" as an int, float or bool
    /// returns the default passed in rather than throwing. DeleteAll before the save leaves nothing
    /// after the restart.
    /// </summary>
    [Fact]
    public void MissingFileStartsEmptyWrongTypesReadDefaultsAndDeleteAllClears()
    {
        var files = Start();
        Assert.False(files.HasKey("int"));
        files.SetString("text", "abc");
        Assert.Equal(5, files.GetInt("text", 5));
        Assert.Equal(2.5f, files.GetFloat("text", 2.5f));
        Assert.True(files.GetBool("text", true));
        Assert.Equal(7L, files.GetLong("missing", 7L));
        files.DeleteAll();
        files = SaveAndRestart(files);
        Assert.False(files.HasKey("text"));
    }

    /// <summary>
    /// AppSettings stores its keys in the same save file under the app prefix the test spells out,
    /// and a bool true is stored as "1". Keys written without that prefix are visible only when the
    /// final raw-key argument is true, and deleting them needs that flag too.
    /// </summary>
    [Fact]
    public void PlayerPrefsLiveUnderTheAppPrefixAndAgreeOnKeys()
    {
        var files = Start();
        AppSettings.SetPlayerPref("volume", 0.5f);
        AppSettings.SetPlayerPref("muted", true);
        AppSettings.SetPlayerPref("name", "Ann");
        Assert.Equal("1", files.GetString("Acme.Game.muted", null));
        Assert.Equal(0.5f, AppSettings.GetPlayerPref<float>("volume"));
        Assert.True(AppSettings.GetPlayerPref<bool>("muted"));
        Assert.Equal("Ann", AppSettings.GetPlayerPref<string>("name"));

        Assert.True(AppSettings.HasPlayerKey("volume"));
        AppSettings.DeletePlayerKey("volume");
        Assert.False(AppSettings.HasPlayerKey("volume"));
        Assert.Equal(0.25f, AppSettings.GetPlayerPref("volume", 0.25f));

        files.SetString("bare", "x");
        Assert.False(AppSettings.HasPlayerKey("bare"));
        Assert.True(AppSettings.HasPlayerKey("bare", true));
        Assert.Equal("x", AppSettings.GetPlayerPref<string>("bare", null, true));
        AppSettings.DeletePlayerKey("bare", true);
        Assert.False(files.HasKey("bare"));
    }

    [Fact]
    public void SaveSlotsLoadBackAndSurviveARestart()
    {
        var files = Start();
        SaveManifest.AddSave("one", SaveEntryType.GameSave, "game");
        SaveManifest.AddSave("auto", SaveEntryType.GameAutosave, "autosave");
        SaveManifest.AddSave("auto_2", SaveEntryType.GameAutosave, "second autosave");
        // The ID of the returned entry is pinned here as a path made of a prefix, a type folder
        // and the save name.
        Assert.Equal("Lebensborn/1_ChapterSave/ch1", SaveManifest.AddSave("ch1", SaveEntryType.ChapterSave, "chapter").ID);
        UnityStandIn.RunFrames(2); // the save file is written on the next frames
        Start(World.PersistentPath);

        // After the restart, each slot loads its stored text back from the file written in the
        // earlier frames.
        Assert.True(SaveManifest.LoadSave("one", SaveEntryType.GameSave, out var game));
        Assert.True(SaveManifest.LoadSave("auto", SaveEntryType.GameAutosave, out var auto));
        Assert.True(SaveManifest.LoadSave("ch1", SaveEntryType.ChapterSave, out var chapter));
        Assert.Equal(new[] { "game", "autosave", "chapter" }, new[] { game, auto, chapter });
        SaveManifest.PruneAutoSaves(); // reads the entries back from their IDs
        // auto_2 was written before the restart and is gone after pruning, so pruning reaches
        // autosaves that were read back from disk.
        Assert.False(SaveManifest.HasSave("auto_2", SaveEntryType.GameAutosave));
    }

    /// <summary>
    /// A second AddSave with the same name and type keeps the first text. Only the replace flag set
    /// to true overwrites it.
    /// </summary>
    [Fact]
    public void AddSaveReplacesAnExistingSaveOnlyWhenToldTo()
    {
        Start();
        SaveManifest.AddSave("one", SaveEntryType.GameSave, "first");
        SaveManifest.AddSave("one", SaveEntryType.GameSave, "second");
        SaveManifest.LoadSave("one", SaveEntryType.GameSave, out var kept);
        SaveManifest.AddSave("one", SaveEntryType.GameSave, "third", true);
        SaveManifest.LoadSave("one", SaveEntryType.GameSave, out var replaced);
        Assert.Equal(new[] { "first", "third" }, new[] { kept, replaced });
    }

    [Fact]
    public void PruningAndDeletingRemoveOnlyTheirSaves()
    {
        Start();
        SaveManifest.AddSave("one", SaveEntryType.GameSave, "game");
        SaveManifest.AddSave("auto", SaveEntryType.GameAutosave, "autosave");
        SaveManifest.AddSave("ch1", SaveEntryType.ChapterSave, "chapter");

        // Pruning autosaves removes the entry and also its player-pref key under the entry's ID.
        // Chapter and game saves are left in place.
        SaveManifest.PruneAutoSaves();
        Assert.False(SaveManifest.HasSave("auto", SaveEntryType.GameAutosave));
        Assert.False(AppSettings.HasPlayerKey("Lebensborn/1_GameAutosave/auto"));
        Assert.True(SaveManifest.HasSave("ch1", SaveEntryType.ChapterSave));
        SaveManifest.PruneChapterSaves();
        Assert.False(SaveManifest.HasSave("ch1", SaveEntryType.ChapterSave));
        Assert.True(SaveManifest.HasSave("one", SaveEntryType.GameSave));

        // DeleteSave returns true only while the save exists, so the second call returns false.
        Assert.True(SaveManifest.DeleteSave("one", SaveEntryType.GameSave, true));
        Assert.False(SaveManifest.HasSave("one", SaveEntryType.GameSave));
        // The two load failures differ: a deleted save gives string.Empty, while a save stored
        // with empty text gives null.
        Assert.False(SaveManifest.LoadSave("one", SaveEntryType.GameSave, out var save));
        Assert.Equal(string.Empty, save);
        Assert.False(SaveManifest.DeleteSave("one", SaveEntryType.GameSave, true));

        SaveManifest.AddSave("empty", SaveEntryType.GameSave, "");
        Assert.False(SaveManifest.LoadSave("empty", SaveEntryType.GameSave, out var empty));
        Assert.Null(empty);
    }

    [Fact]
    public void SaveUtilRoundTripsThroughTheJsonSerializer()
    {
        Start();
        var saved = new List<ISaveData> { new Progress { Chapter = 2, Stats = new Dictionary<string, float> { { "trust", 0.75f } } } };
        var text = SaveUtil.Serialize(saved);
        var loaded = (Progress)SaveUtil.Deserialize<List<ISaveData>>(text)[0];
        Assert.Equal(2, loaded.Chapter);
        Assert.Equal(0.75f, loaded.Stats["trust"]);
        // The list is serialized as JSON, and asking for the binary format throws
        // NotSupportedException.
        Assert.Throws<NotSupportedException>(() => SaveUtil.Serialize(saved, StorageFormat.Binary));
    }
}
