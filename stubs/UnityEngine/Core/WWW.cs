// Stand-in for Unity's UnityEngine.WWW (engine not available here): downloads with HttpClient in the background.
// Host.Settings.HostMap sends a host name to a local address ("127.0.0.1:port", or with a scheme "http://127.0.0.1:port").
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IEnumerator
    {
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly Task task;
        private byte[] data;
        private string failure;

        public WWW(string url)
        {
            this.url = url;
            string target = Rewrite(url);
            int timeout = Host.Settings.WebTimeoutMs;
            task = Task.Run(() => Fetch(target, timeout));
        }

        public string url { get; }
        public string error { get { return task.IsCompleted ? failure : null; } }
        public byte[] bytes { get { return task.IsCompleted && data != null ? data : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        // A coroutine yielding a WWW waits for the download (it ends within Host.Settings.WebTimeoutMs), so runs stay repeatable.
        object IEnumerator.Current { get { return null; } }
        /// <summary>
        /// task.Wait blocks the calling thread until the download ends, and the false return lets
        /// the coroutine go on at once; Unity's WWW does not block, and it resumes the coroutine on
        /// a later frame once the download is done.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            task.Wait();
            return false;
        }
        void IEnumerator.Reset() { }

        private static string Rewrite(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !Host.Settings.HostMap.TryGetValue(uri.Host, out string to)) return url;
            Uri target = new Uri(to.Contains("://") ? to : "http://" + to);
            UriBuilder b = new UriBuilder(uri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port };
            return b.Uri.ToString();
        }

        private async Task Fetch(string target, int timeout)
        {
            try
            {
                using (CancellationTokenSource cts = new CancellationTokenSource(timeout))
                using (HttpResponseMessage response = await client.GetAsync(target, cts.Token))
                {
                    data = await response.Content.ReadAsByteArrayAsync(cts.Token);
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                failure = "Request timeout";
            }
            catch (Exception e)
            {
                failure = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }
    }
}
