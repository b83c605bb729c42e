using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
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
    const string Base = "/gamedata/release_v5/Windows/";
    const string H1 = "0123456789abcdef0123456789abcdef";
    const string H2 = "fedcba9876543210fedcba9876543210";

    /// <summary>The bundle server: a folder of zips served over HTTP on 127.0.0.1, mapped as the primary bundle host.</summary>
    sealed class BundleServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder = Path.Combine(Path.GetTempPath(), "bundle-server", Guid.NewGuid().ToString("N"));
        public readonly List<string> Requests = new List<string>();
        public readonly ManualResetEventSlim Open = new ManualResetEventSlim(true);
        public readonly string Address;

        public BundleServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(async () => { while (true) { var c = await listener.GetContextAsync(); _ = Task.Run(() => Answer(c)); } });
            UnityWebRequest.StandInHosts["assets.example"] = Address;
        }

        void Answer(HttpListenerContext c)
        {
            lock (Requests) Requests.Add(c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath);
            string file = folder + c.Request.Url.AbsolutePath;
            try
            {
                if (!File.Exists(file)) c.Response.StatusCode = 404;
                else
                {
                    byte[] data = File.ReadAllBytes(file);
                    c.Response.ContentLength64 = data.Length;
                    Open.Wait();
                    if (c.Request.HttpMethod != "HEAD") c.Response.OutputStream.Write(data, 0, data.Length);
                }
                c.Response.Close();
            }
            catch (Exception) { }
        }

        /// <summary>Writes a bundle: a zip of (entry name, text) at the given URL path.</summary>
        public void Put(string path, params (string name, string text)[] entries)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(folder + path));
            using var zip = ZipFile.Open(folder + path, ZipArchiveMode.Create);
            foreach (var e in entries)
                using (var w = new StreamWriter(zip.CreateEntry(e.name).Open())) w.Write(e.text);
        }

        public void Manifest(string englishHash, string root = Base) =>
            Put(root + "Windows", ("AssetBundleManifest.json",
                "{\"localisation_english\":{\"hash\":\"" + englishHash + "\",\"dependencies\":[\"fonts\"]},\"fonts\":{\"hash\":\"" + H2 + "\"}}"));

        public string[] Taken() { lock (Requests) { var r = Requests.ToArray(); Requests.Clear(); return r; } }

        public void Dispose()
        {
            Open.Set();
            listener.Close();
            UnityWebRequest.StandInHosts.Clear();
        }
    }

    static BundleServer Server()
    {
        var server = new BundleServer();
        server.Manifest(H1);
        server.Put(Base + "fonts", ("Fonts/Main.txt", "font"));
        server.Put(Base + "localisation_english", ("English.json", "[{\"N\":\"Menu_Play\"}]"));
        return server;
    }

    static void Link(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>Starts the game and gives the modal service its canvas and its downloading and no-internet screens.</summary>
    static AssetBundleService Start(bool restart = false)
    {
        if (!restart) World.Start();
        else
        {
            // a restart over the same folder: the save system (which holds the prefs) loads before the game's scene
            UnityStandIn.RunFrames(2);
            World.Reset(World.PersistentPath);
            Assert.True(UnityStandIn.RunUntil(_jalbeRen.TACoreUtils.FileUtils.TAFileUtils.Instance.IsLoaded, 100));
            new GameObject("Start").AddComponent<GameStarter>();
            Assert.True(UnityStandIn.RunUntil(() => ServiceManager.Instance.FinishedPulse, 2000));
        }
        var modals = ModalService.Instance;
        Link(modals, "_spawnCanvas", new GameObject("ModalCanvas").transform);
        var downloading = new GameObject("Downloading");
        var display = downloading.AddComponent<DownloadDisplay>();
        display.slider = new GameObject("Slider").AddComponent<Slider>();
        display.numSliders = new GameObject("Count").AddComponent<TextMeshProUGUI>();
        display.slider.transform.SetParent(downloading.transform);
        display.numSliders.transform.SetParent(downloading.transform);
        Link(modals, "downloadingPrefab", downloading);
        var service = AssetBundleService.Instance;
        Assert.True(UnityStandIn.RunUntil(service.HasInitialized, 600));
        return service;
    }

    static void Run(IEnumerator routine)
    {
        bool done = false;
        AssetBundleService.Instance.StartCoroutine(Wrap(routine, () => done = true));
        Assert.True(UnityStandIn.RunUntil(() => done, 600), "the download did not end " + string.Join("\n", UnityStandIn.Exceptions));
    }

    static IEnumerator Wrap(IEnumerator routine, Action done) { yield return routine; done(); }

    [Fact]
    public void DownloadBundleFetchesDependenciesFirstCachesItAndASecondStartLoadsFromTheCache()
    {
        using var server = Server();
        var service = Start();
        Assert.True(service.IsReady());
        Assert.Equal(new[] { "GET " + Base + "Windows" }, server.Taken());
        var english = FrameworkRules.Get<ILocalisationLanguage>("English");
        Assert.True(service.IsUpdateAvailable(english));

        ModalService.Instance.ShowDownloadingScreen();
        Run(service.DownloadBundle("localisation_english"));
        Assert.Equal(new[] { "GET " + Base + "fonts", "GET " + Base + "localisation_english" }, server.Taken());
        Assert.Equal("2/2", ModalService.Instance.ActiveDownloadDisplay.numSliders.text);
        Assert.Equal("[{\"N\":\"Menu_Play\"}]", service.GetBundle("localisation_english").LoadAsset<TextAsset>("English").text);
        Assert.True(service.HasAssetBundleCached("localisation_english"));
        Assert.False(service.IsUpdateAvailable(english));

        service = Start(restart: true);
        Assert.Null(service.GetBundle("localisation_english"));
        Run(service.LoadCachedBundle("localisation_english"));
        Assert.Equal(new[] { "GET " + Base + "Windows" }, server.Taken());
        Assert.Equal("font", service.GetBundle("fonts").LoadAsset<TextAsset>("Main").text);
        Assert.NotNull(service.GetBundle("localisation_english").LoadAsset<TextAsset>("English"));
        Assert.False(service.IsUpdateAvailable(english));
        Assert.Empty(UnityStandIn.Exceptions);
    }
}
