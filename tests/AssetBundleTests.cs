using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using _jalbeRen.TACoreUtils.FileUtils;
using Lantaro.MyChild;
using PRIBEVAN;
using PRIBEVAN.Localisation;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class AssetBundleTests
{
    /// <summary>
    /// URL path under which the manifest and bundles are served; the manifest bundle is itself
    /// named Windows, so it sits at Base + "Windows".
    /// </summary>
    const string Base = "/gamedata/release_v5/Windows/";
    /// <summary>
    /// Two differing hashes: moving the English entry from H1 to H2 is what makes the service see
    /// an update, while fonts always carries H2.
    /// </summary>
    const string H1 = "0123456789abcdef0123456789abcdef";
    const string H2 = "fedcba9876543210fedcba9876543210";

    /// <summary>The bundle server: a folder of zips served over HTTP on 127.0.0.1, mapped as the primary bundle host.</summary>
    sealed class BundleServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder = Path.Combine(Path.GetTempPath(), "bundle-server", Guid.NewGuid().ToString("N"));
        public readonly List<string> Requests = new List<string>();
        /// <summary>
        /// Gate on answers, open by default; a test resets it to hold every answer once its length
        /// is set, and Dispose sets it so no handler stays blocked.
        /// </summary>
        public readonly ManualResetEventSlim Open = new ManualResetEventSlim(true);
        public readonly string Address;

        public BundleServer()
        {
            Address = FreeAddress();
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            // Each request is answered on its own task, so an answer held by the Open gate does
            // not stop later requests from being accepted and recorded.
            Task.Run(async () => { while (true) { var c = await listener.GetContextAsync(); _ = Task.Run(() => Answer(c)); } });
            UnityWebRequest.StandInHosts["assets.example"] = Address;
        }

        void Answer(HttpListenerContext c)
        {
            // Recorded under the lock before answering, because handlers run on pool threads while
            // the test reads and clears the list.
            lock (Requests) Requests.Add(c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath);
            // The URL path maps straight onto the temp folder, so Put and Answer agree on paths; a
            // missing file gets a 404, as the unknown bundle does.
            string file = folder + c.Request.Url.AbsolutePath;
            try
            {
                if (!File.Exists(file)) c.Response.StatusCode = 404;
                else
                {
                    byte[] data = File.ReadAllBytes(file);
                    // The length is set before the gate, so a HEAD request still reports the file
                    // size without a body, which the size fetcher test reads.
                    c.Response.ContentLength64 = data.Length;
                    Open.Wait();
                    if (c.Request.HttpMethod != "HEAD") c.Response.OutputStream.Write(data, 0, data.Length);
                }
                c.Response.Close();
            }
            catch (Exception) { }
        }

        public long Size(string path) => new FileInfo(folder + path).Length;

        /// <summary>Writes a bundle: a zip of (entry name, text) at the given URL path.</summary>
        public void Put(string path, params (string name, string text)[] entries)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(folder + path));
            // ZipArchiveMode.Create fails on an existing file, so a rewritten manifest needs the
            // old one deleted first; File.Delete does nothing when there is no file.
            File.Delete(folder + path);
            using var zip = ZipFile.Open(folder + path, ZipArchiveMode.Create);
            foreach (var e in entries)
                using (var w = new StreamWriter(zip.CreateEntry(e.name).Open())) w.Write(e.text);
        }

        /// <summary>
        /// Manifest JSON listing the English bundle with the given hash and a dependency on fonts,
        /// and fonts with H2, so only the English hash changes between runs.
        /// </summary>
        public void Manifest(string englishHash) =>
            Put(Base + "Windows", ("AssetBundleManifest.json",
                "{\"localisation_english\":{\"hash\":\"" + englishHash + "\",\"dependencies\":[\"fonts\"]},\"fonts\":{\"hash\":\"" + H2 + "\"}}"));

        /// <summary>
        /// Returns and clears the recorded requests, so each assertion sees only those made since
        /// the last call.
        /// </summary>
        public string[] Taken() { lock (Requests) { var r = Requests.ToArray(); Requests.Clear(); return r; } }

        public void Dispose()
        {
            Open.Set();
            listener.Close();
            Directory.Delete(folder, true);
            UnityWebRequest.StandInHosts.Clear();
            AssetBundleUtilities.SetFallbackUrl("Undefined"); // as before remote settings came
        }
    }

    static string FreeAddress()
    {
        // Binding port 0 lets the OS pick a free port; stopping the probe frees it for the
        // listener, or leaves it with nothing listening, which the down-server test relies on.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://127.0.0.1:" + port;
    }

    static BundleServer Server()
    {
        var server = new BundleServer();
        server.Manifest(H1);
        server.Put(Base + "fonts", ("Fonts/Main.txt", "font"));
        server.Put(Base + "localisation_english", ("English.json", "[{\"N\":\"Menu_Play\"}]"));
        return server;
    }

    static Transform canvas;

    static void Link(object target, string field, object value)
    {
        // Sets a non-public field declared on the object's own type; a wrong name gives a null
        // FieldInfo and the call throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static T Child<T>(GameObject parent) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>Starts the game (or restarts it over the same folder) and gives the modal service its
    /// canvas and its downloading and error screens.</summary>
    static AssetBundleService Start(bool restart = false)
    {
        // Before a restart, frames run until every save is written, so the second world finds on
        // disk what the first one saved.
        if (restart) Assert.True(World.RunWhileFilesWork(TAFileUtils.Instance.SaveController.AllSavesFinished)); // quit once the save file is written
        // A restart reuses the same persistent folder, which is what lets cached bundles survive;
        // a first start passes null instead.
        World.Start(restart ? World.PersistentPath : null);
        var modals = ModalService.Instance;
        canvas = new GameObject("ModalCanvas").transform;
        Link(modals, "_spawnCanvas", canvas);
        var downloading = new GameObject("Downloading");
        var display = downloading.AddComponent<DownloadDisplay>();
        display.slider = Child<Slider>(downloading);
        display.numSliders = Child<TextMeshProUGUI>(downloading);
        // The same Error object serves as both the no-internet and the generic error prefab, so
        // ShownText reads either screen the same way.
        Link(modals, "downloadingPrefab", downloading);
        var error = new GameObject("Error");
        var errorDisplay = error.AddComponent<ModalErrorDisplay>();
        Link(errorDisplay, "_errorCodeHeaderGameobject", new GameObject("Header"));
        Link(errorDisplay, "_errorCodeText", Child<TextMeshProUGUI>(error));
        Child<Button>(error);
        Link(modals, "_noLanguageInternetPrefab", error);
        Link(modals, "_genericErrorPrefab", error);
        var service = AssetBundleService.Instance;
        // Allows up to 600 frames for initialisation; at the default 1/60 s per frame that is ten
        // seconds of game time.
        Assert.True(UnityStandIn.RunUntil(service.HasInitialized, 600));
        return service;
    }

    /// <summary>
    /// The modal shown last is the canvas's last child, and its first TextMeshProUGUI holds the
    /// message.
    /// </summary>
    static string ShownText() => canvas.GetChild(canvas.childCount - 1).GetComponentInChildren<TextMeshProUGUI>().text;

    /// <summary>Starts the routine on the bundle service; the answer tells whether it has ended.</summary>
    static Func<bool> Begin(IEnumerator routine)
    {
        bool done = false;
        // The coroutine is started on the service so it has a live owner; Wrap yields the routine
        // as a nested enumerator and sets the flag only after the routine has run to its end.
        AssetBundleService.Instance.StartCoroutine(Wrap(routine, () => done = true));
        return () => done;
    }

    static void Run(IEnumerator routine)
    {
        Assert.True(UnityStandIn.RunUntil(Begin(routine), 600), "the routine did not end " + string.Join("\n", UnityStandIn.Exceptions));
    }

    static IEnumerator Wrap(IEnumerator routine, Action done) { yield return routine; done(); }

    [Fact]
    public void DownloadBundleFetchesDependenciesFirstCachesItAndASecondStartLoadsFromTheCache()
    {
        using var server = Server();
        var service = Start();
        Assert.True(service.IsReady());
        // A first start fetches only the manifest; no bundle is downloaded until one is asked for.
        Assert.Equal(new[] { "GET " + Base + "Windows" }, server.Taken());
        var english = FrameworkRules.Get<ILocalisationLanguage>("English");
        Assert.True(service.IsUpdateAvailable(english));

        ModalService.Instance.ShowDownloadingScreen();
        Run(service.DownloadBundle("localisation_english"));
        // The dependency comes first, fonts before English, and the downloading screen counts both
        // bundles, giving 2/2.
        Assert.Equal(new[] { "GET " + Base + "fonts", "GET " + Base + "localisation_english" }, server.Taken());
        Assert.Equal("2/2", ModalService.Instance.ActiveDownloadDisplay.numSliders.text);
        // The asset is loaded by its entry name without the .json extension.
        Assert.Equal("[{\"N\":\"Menu_Play\"}]", service.GetBundle("localisation_english").LoadAsset<TextAsset>("English").text);
        Assert.True(service.HasAssetBundleCached("localisation_english"));
        Assert.False(service.IsUpdateAvailable(english));

        service = Start(restart: true);
        Assert.Null(service.GetBundle("localisation_english"));
        // After a restart nothing is loaded until LoadCachedBundle, which brings the bundle and
        // its fonts dependency from the cache with no bundle request; only the manifest is fetched
        // again.
        Run(service.LoadCachedBundle("localisation_english"));
        Assert.Equal(new[] { "GET " + Base + "Windows" }, server.Taken());
        Assert.Equal("font", service.GetBundle("fonts").LoadAsset<TextAsset>("Main").text);
        Assert.NotNull(service.GetBundle("localisation_english").LoadAsset<TextAsset>("English"));
        Assert.False(service.IsUpdateAvailable(english));
        Assert.Empty(UnityStandIn.Exceptions);
    }

    [Fact]
    public void ALoadedBundleIsNotFetchedAgainAndANewManifestHashIsAnUpdateDownloadedAgain()
    {
        using var server = Server();
        var service = Start();
        Run(service.DownloadBundle("localisation_english"));
        server.Taken();
        var loaded = service.GetBundle("localisation_english");
        Run(service.DownloadBundle("localisation_english"));
        Assert.Same(loaded, service.GetBundle("localisation_english"));
        // A bundle that is already loaded is returned as it is, with no request.
        Assert.Empty(server.Taken());
        loaded.Unload(false); // unloaded elsewhere: fetched again
        Run(service.DownloadBundle("localisation_english"));
        Assert.True(service.GetBundle("localisation_english") != null);
        server.Taken();

        // Only the English hash changes, so after the restart the bundle counts as cached yet
        // still has an update available.
        server.Manifest(H2);
        service = Start(restart: true);
        var english = FrameworkRules.Get<ILocalisationLanguage>("English");
        Assert.True(service.HasAssetBundleCached("localisation_english"));
        Assert.True(service.IsUpdateAvailable(english));
        Run(service.DownloadBundle("localisation_english"));
        Assert.Equal(new[] { "GET " + Base + "Windows", "GET " + Base + "localisation_english" }, server.Taken()); // fonts kept its hash: from the cache
        Assert.False(service.IsUpdateAvailable(english));
        Assert.Empty(UnityStandIn.Exceptions);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void APrimaryServerThatIsDownShowsTheNoInternetScreenUnlessTheFallbackServes(bool fallback)
    {
        using var server = Server();
        // Overrides the mapping the server made, so the primary host points at a port where
        // nothing listens.
        UnityWebRequest.StandInHosts["assets.example"] = FreeAddress(); // nothing listens there
        var service = Start();
        Assert.False(service.IsReady());
        var remote = new Dictionary<string, object>();
        if (fallback) remote["AssetBundleFallbackURL_V5"] = server.Address + "/gamedata/release_v5/";
        RemoteSettings.SetStandInValues(remote); // without the key, the default fallback host is unreachable
        // One frame lets the remote values take effect before the download starts.
        UnityStandIn.RunFrame();

        Run(service.DownloadBundle("localisation_english"));
        if (fallback)
        {
            // Three requests, for the manifest, fonts and English, all made through the fallback
            // address.
            Assert.Equal(3, server.Taken().Length);
            Assert.NotNull(service.GetBundle("localisation_english"));
            return;
        }
        Assert.Null(service.GetBundle("localisation_english"));
        ModalService.Instance.ShowNoLanguageInternetScreen(); // as the language menu does when nothing came
        Assert.Equal("Unable to get manifest, error msg : Cannot resolve destination host", ShownText());
        // With no fallback set, no request reached the server.
        Assert.Empty(server.Taken());
    }

    [Fact]
    public void AnUnknownBundleFailsWithTheServersErrorAndRecordsNothing()
    {
        using var server = Server();
        var service = Start();
        Run(service.DownloadBundle("klingon"));
        Assert.Null(service.GetBundle("klingon"));
        Assert.False(service.HasAssetBundleCached("klingon"));
        ModalService.Instance.ShowGenericErrorScreen();
        // The server's 404 status line is the text the error screen shows.
        Assert.Equal("HTTP/1.1 404 Not Found", ShownText());
    }

    [Fact]
    public void CancellingFromTheDownloadingScreenStopsTheDownloadAndALaterOneStillWorks()
    {
        using var server = Server();
        var service = Start();
        server.Taken();
        // Answers now block after their length is set, so the download stays in flight until it is
        // cancelled.
        server.Open.Reset(); // the server holds its answers
        ModalService.Instance.ShowDownloadingScreen();
        var ended = Begin(service.DownloadBundle("localisation_english"));
        // Waits until the first request, the one for fonts, has reached the server before
        // cancelling.
        Assert.True(UnityStandIn.RunUntil(() => server.Requests.Count > 0, 600));
        ModalService.Instance.ActiveDownloadDisplay.CancelDownload();
        // Cancelling must end the routine within five frames, even though the answer is still
        // held.
        Assert.True(UnityStandIn.RunUntil(ended, 5));
        server.Open.Set();
        // Releases the held answer and gives it frames to arrive, to show that a late response
        // records nothing.
        UnityStandIn.RunFrames(20);
        Assert.True(service.UserCancelledDownload);
        Assert.Null(service.GetBundle("fonts"));
        Assert.False(service.HasAssetBundleCached("localisation_english"));
        // Only the fonts request was made; the English bundle was never asked for.
        Assert.Equal(new[] { "GET " + Base + "fonts" }, server.Taken());

        Run(service.DownloadBundle("localisation_english"));
        Assert.NotNull(service.GetBundle("localisation_english"));
        Assert.Empty(UnityStandIn.Exceptions);
    }

    [Fact]
    public void SizeFetcherReadsContentLengthFromAHeadRequestAndFormatsIt()
    {
        using var server = Server();
        Start();
        server.Taken();
        Run(AssetBundleSizeFetcher.GetFileSize("localisation_english"));
        Assert.Equal(server.Size(Base + "localisation_english"), AssetBundleSizeFetcher.GetCachedBundleSize("localisation_english"));
        // The size comes from a HEAD request, so no body is downloaded.
        Assert.Equal(new[] { "HEAD " + Base + "localisation_english" }, server.Taken());
        Run(AssetBundleSizeFetcher.GetFileSize("klingon"));
        // A 404 leaves no size cached.
        Assert.False(AssetBundleSizeFetcher.HasCachedBundleSize("klingon"));

        // 1572864 bytes is 1.5 × 1048576, shown in MB with one decimal after a newline; 1048000
        // bytes is about 0.9995 MB, which prints as 1.0.
        Assert.Equal("\n(1.5 MB)", AssetBundleSizeFetcher.GetSizeText(1572864));
        Assert.Equal("\n(1.0 MB)", AssetBundleSizeFetcher.GetSizeText(1048000)); // 1023.4 KB rounds up a unit
    }
}
