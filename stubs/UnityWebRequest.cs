// Stand-in for the Unity engine's web request (UnityEngine.Networking), over real HTTP.
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : System.IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly string url;
        volatile bool done;

        public bool isDone { get { return done; } }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string url) {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri) {
            return new UnityWebRequest(uri);
        }

        // Starts the GET in the background; isDone turns true once it has ended.
        public UnityWebRequestAsyncOperation SendWebRequest() {
            var operation = new UnityWebRequestAsyncOperation();
            // Unlike Unity, which advances the request in its own player loop, this stub runs it
            // on a thread-pool task, so isDone and the error flags change from another thread.
            Task.Run(async () => {
                try {
                    using (HttpResponseMessage response = await client.GetAsync(url)) {
                        downloadHandler.text = await response.Content.ReadAsStringAsync();
                        isHttpError = (int)response.StatusCode >= 400;
                    }
                } catch (System.Exception) {
                    isNetworkError = true;
                }
                done = true;
                operation.Complete();
            });
            return operation;
        }

        // Holds nothing native to release here.
        public void Dispose() { }
    }
}
