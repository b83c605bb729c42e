// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityWebRequestAsyncOperation (the
// Unity engine is not available here). Requests go out through HttpClient on a background task,
// but only to loopback: UnityWebRequest.StandInHosts (stand-in only) maps a host name to a
// loopback address, as a hosts file would ("127.0.0.1:8080" keeps the URL's scheme,
// "http://127.0.0.1:8080" also says the loopback server speaks plain HTTP); the request then goes
// to that address as if the URL named it. 127.0.0.1, ::1 and localhost go as they are. Any other host fails at once
// with "Cannot resolve destination host" and no traffic, as an unreachable host does. The
// operation completes on the stand-in's frame loop, on the first frame after the task ends.
// While requests are in flight, each frame waits up to UnityStandIn.FrameTime of real time for
// them, so a frame lasts about as long as in the game and the host's frame budgets hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unity's UnityWebRequestAsyncOperation also has a webRequest property that gives the request
    /// which started it; here the operation has no link back to its request.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";

        /// <summary>Stand-in only: host name → loopback "address[:port]" or "scheme://address[:port]".</summary>
        public static Dictionary<string, string> StandInHosts { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Fixed at 32, which is Unity's default for redirectLimit; Unity lets each request set its
        /// own limit through that property, which this stub does not have.
        /// </summary>
        const int RedirectLimit = 32;

        class Outcome
        {
            public Result result;
            public string error;
            /// <summary>
            /// Send fills in the status code, but Apply never copies it to the request, and this
            /// stub has no responseCode property, unlike Unity's class.
            /// </summary>
            public long code;
            public Dictionary<string, string> headers;
            public byte[] body;
            public string handlerError;
            public string storeIn;
        }

        /// <summary>
        /// Nothing in this stub adds entries here, because it has no SetRequestHeader, which
        /// Unity's class has; requests therefore go out with only the headers that HttpClient adds
        /// itself.
        /// </summary>
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders;
        UnityWebRequestAsyncOperation operation;
        CancellationTokenSource cancel;
        Outcome pending;
        volatile bool aborted;
        bool disposed;
        long received;
        long expected = -1;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds before the request gives up; 0 means no limit.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }

        public Result result { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return operation != null && operation.isDone; } }
        public float downloadProgress
        {
            get
            {
                if (operation == null) return 0f;
                if (isDone) return 1f;
                long total = Interlocked.Read(ref expected);
                return total > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / total) : 0f;
            }
        }

        public string GetResponseHeader(string name)
        {
            string v;
            return name != null && responseHeaders != null && responseHeaders.TryGetValue(name, out v) ? v : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException("UnityWebRequest");
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request cannot be sent again");
            operation = new UnityWebRequestAsyncOperation();
            operation.onDone = Apply;
            result = Result.InProgress;
            UnityStandIn.AddOperation(operation);

            var abh = downloadHandler as DownloadHandlerAssetBundle;
            string cacheFile = abh != null ? abh.CacheFile(url) : null;
            if (cacheFile != null && File.Exists(cacheFile))
            {
                string requestUrl = url;
                operation.work = Task.Run(() => Finish(FromCache(cacheFile, requestUrl)));
                return operation;
            }

            Uri original;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out original))
            {
                Finish(new Outcome { result = Result.ConnectionError, error = "Malformed URL" });
                return operation;
            }
            if (original.Scheme != Uri.UriSchemeHttp && original.Scheme != Uri.UriSchemeHttps)
            {
                Finish(new Outcome { result = Result.ConnectionError, error = "Unsupported Protocol" });
                return operation;
            }
            Uri target = Resolve(original);
            if (target == null)
            {
                Finish(new Outcome { result = Result.ConnectionError, error = "Cannot resolve destination host" });
                return operation;
            }
            cancel = new CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            var headers = new Dictionary<string, string>(requestHeaders);
            string verb = string.IsNullOrEmpty(method) ? kHttpVerbGET : method;
            DownloadHandler handler = downloadHandler;
            CertificateHandler certificates = certificateHandler;
            CancellationToken token = cancel.Token;
            operation.work = Task.Run(() => Send(original, target, verb, headers, handler, certificates, cacheFile, token));
            return operation;
        }

        /// <summary>The loopback URL a request for this URL goes to, or null when its host is not reachable here.</summary>
        static Uri Resolve(Uri uri)
        {
            if (IsLoopback(uri.Host)) return uri;
            string mapped;
            lock (StandInHosts) if (!StandInHosts.TryGetValue(uri.Host, out mapped) || string.IsNullOrEmpty(mapped)) return null;
            Uri to;
            if (!Uri.TryCreate(mapped.Contains("://") ? mapped : uri.Scheme + "://" + mapped, UriKind.Absolute, out to)) return null;
            if (!IsLoopback(to.Host) || (to.Scheme != Uri.UriSchemeHttp && to.Scheme != Uri.UriSchemeHttps)) return null;
            var builder = new UriBuilder(uri) { Scheme = to.Scheme, Host = to.Host, Port = to.Port };
            return builder.Uri;
        }

        static bool IsLoopback(string host)
        {
            IPAddress address;
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)) return true;
            return IPAddress.TryParse(host.Trim('[', ']'), out address) && IPAddress.IsLoopback(address);
        }

        static Outcome FromCache(string cacheFile, string requestUrl)
        {
            var outcome = new Outcome { result = Result.Success, code = 200, headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) };
            try { outcome.body = File.ReadAllBytes(cacheFile); }
            catch (IOException e) { return new Outcome { result = Result.DataProcessingError, error = "Failed to read the cached AssetBundle: " + e.Message }; }
            return outcome;
        }

        async Task Send(Uri original, Uri target, string verb, Dictionary<string, string> headers, DownloadHandler handler,
            CertificateHandler certificates, string cacheFile, CancellationToken token)
        {
            var outcome = new Outcome();
            try
            {
                var socketsHandler = new SocketsHttpHandler { AllowAutoRedirect = false, UseProxy = false, AutomaticDecompression = DecompressionMethods.None };
                if (certificates != null)
                    socketsHandler.SslOptions.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) =>
                        certificate != null && certificates.Validate(certificate.GetRawCertData());
                using (var client = new HttpClient(socketsHandler) { Timeout = Timeout.InfiniteTimeSpan })
                {
                    for (int redirects = 0; ; redirects++)
                    {
                        var message = new HttpRequestMessage(new HttpMethod(verb), target);
                        foreach (var pair in headers) message.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                        using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                        {
                            int status = (int)response.StatusCode;
                            // After RedirectLimit redirects, the next 3xx response is treated as
                            // final, and since its status is under 400 the request ends as
                            // Success; Unity instead stops with a redirect-limit error.
                            if (status >= 300 && status < 400 && status != 304 && response.Headers.Location != null && redirects < RedirectLimit)
                            {
                                original = new Uri(original, response.Headers.Location);
                                target = Resolve(original);
                                if (target == null)
                                {
                                    outcome = new Outcome { result = Result.ConnectionError, error = "Cannot resolve destination host" };
                                    break;
                                }
                                if (status == 303) verb = kHttpVerbGET;
                                continue;
                            }
                            outcome.code = status;
                            outcome.headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            foreach (var h in response.Headers.Concat(response.Content.Headers))
                                outcome.headers[h.Key] = string.Join(", ", h.Value);
                            long? length = response.Content.Headers.ContentLength;
                            Interlocked.Exchange(ref expected, length.HasValue ? length.Value : -1);
                            if (verb != kHttpVerbHEAD)
                                outcome.body = await ReadBody(response, token).ConfigureAwait(false);
                            if (status >= 400)
                            {
                                outcome.result = Result.ProtocolError;
                                outcome.error = "HTTP/" + response.Version.ToString(2) + " " + status + " " + response.ReasonPhrase;
                            }
                            else outcome.result = Result.Success;
                            break;
                        }
                    }
                }
                outcome.storeIn = cacheFile;
            }
            catch (OperationCanceledException)
            {
                outcome = new Outcome { result = Result.ConnectionError, error = aborted ? "Request aborted" : "Request timeout" };
            }
            catch (HttpRequestException e)
            {
                string text = "Cannot connect to destination host";
                for (Exception inner = e; inner != null; inner = inner.InnerException)
                    if (inner is AuthenticationException) text = "Unable to complete SSL connection";
                outcome = new Outcome { result = Result.ConnectionError, error = text };
            }
            catch (Exception)
            {
                outcome = new Outcome { result = Result.ConnectionError, error = "Unknown Error" };
            }
            Finish(outcome);
        }

        async Task<byte[]> ReadBody(HttpResponseMessage response, CancellationToken token)
        {
            using (Stream stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
            using (var memory = new MemoryStream())
            {
                var buffer = new byte[64 * 1024];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
                {
                    memory.Write(buffer, 0, read);
                    Interlocked.Add(ref received, read);
                }
                return memory.ToArray();
            }
        }

        /// <summary>Any thread: hands the outcome over; the frame loop completes the operation on its next frame.</summary>
        void Finish(Outcome outcome)
        {
            DownloadHandler handler = downloadHandler;
            bool bundle = handler is DownloadHandlerAssetBundle;
            if (outcome.body != null && handler != null && (outcome.result == Result.Success || !bundle))
            {
                string handlerError = handler.Receive(outcome.body, url);
                if (handlerError != null)
                {
                    outcome.result = Result.DataProcessingError;
                    outcome.error = "Data Processing Error, see Download Handler error";
                }
                else if (bundle && outcome.storeIn != null)
                {
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(outcome.storeIn));
                        File.WriteAllBytes(outcome.storeIn, outcome.body);
                    }
                    catch (Exception) { }
                }
                outcome.handlerError = handlerError;
            }
            if (outcome.body != null) Interlocked.Exchange(ref received, outcome.body.LongLength);
            Volatile.Write(ref pending, outcome);
            Thread.MemoryBarrier();
        }

        /// <summary>Main thread, when the frame loop completes the operation.</summary>
        void Apply()
        {
            Outcome outcome = Volatile.Read(ref pending);
            if (outcome == null) return;
            result = outcome.result;
            error = outcome.error;
            responseHeaders = outcome.headers;
            if (downloadHandler != null)
            {
                downloadHandler.error = outcome.handlerError;
                downloadHandler.isDone = true;
            }
        }

        public void Abort()
        {
            if (operation == null || isDone) return;
            aborted = true;
            if (cancel != null) cancel.Cancel();
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Abort();
            if (downloadHandler != null) downloadHandler.Dispose();
            if (certificateHandler != null) certificateHandler.Dispose();
        }
    }
}
