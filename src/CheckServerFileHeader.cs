using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Svelto.Tasks;

// Asks the server with a HEAD request whether a file is there.
public class CheckServerFileHeader : ITask
{
    static readonly HttpClient Client = new HttpClient();
    readonly string _url;

    public event Action<bool> onComplete;
    public bool isDone { get; private set; }
    public float progress { get; private set; }

    public CheckServerFileHeader(string url)
    {
        _url = url;
    }

    public void Execute()
    {
        Client.SendAsync(new HttpRequestMessage(HttpMethod.Head, _url)).ContinueWith(answer =>
        {
            var success = answer.Status == TaskStatus.RanToCompletion && answer.Result.StatusCode == HttpStatusCode.OK;
            MainThreadCaller.Instance.PushAction(() =>
            {
                progress = 1;
                isDone = true;
                if (onComplete != null)
                    onComplete(success);
            });
        });
    }
}
