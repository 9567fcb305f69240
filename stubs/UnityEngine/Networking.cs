// Stand-in for UnityEngine.Networking: web requests run as real HTTP GETs on a shared HttpClient.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();
        private UnityWebRequestAsyncOperation _operation;

        public string url;
        public DownloadHandler downloadHandler;

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public bool isDone => _operation != null && _operation.isDone;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
        }

        // Completes on a worker thread; isDone turns true once the response or the failure is recorded.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = _operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(async () =>
            {
                try
                {
                    using (var response = await Client.GetAsync(url))
                    {
                        var body = await response.Content.ReadAsStringAsync();
                        if (downloadHandler != null)
                        {
                            downloadHandler.text = body;
                        }
                        responseCode = (long)response.StatusCode;
                        if (isHttpError)
                        {
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                    isNetworkError = true;
                }
                operation.done = true;
            });
            return operation;
        }

        /// <summary>
        /// This stub's Dispose does nothing, whereas Unity's Dispose releases the request's native
        /// resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
