/*
 * Every verb builds its content and goes through Send, which copies headers into a request and
 * sends it on the shared HttpClient from a thread-pool task. Callbacks never run on that task:
 * they are wrapped as closures in a concurrent queue that Update drains. Answers therefore reach
 * callers only while this singleton is being updated. Any exception, whether from sending or from
 * reading the answer, turns into a failure with an empty header map and the exception message.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using online.client.bootstrap;
using online.common;

/// <summary>
/// HTTP for the online client. Each call runs on a worker thread; its answer is queued and handed
/// to the caller's callback on the main thread, from Update. A 2xx answer goes to the success
/// callback; any other status to the failure callback with that status; a call that gets no
/// answer to the failure callback with ApplicationCode.HttpClientError.
/// </summary>
public class UnityHttpProvider : Singleton<UnityHttpProvider>, IHttpProvider
{
    /// <summary>
    /// One client shared by every call, so its connections can be reused.
    /// </summary>
    static readonly HttpClient client = new HttpClient();

    /// <summary>
    /// Written from worker threads and read on the main thread; the concurrent queue needs no lock.
    /// </summary>
    readonly ConcurrentQueue<Action> answers = new ConcurrentQueue<Action>();

    public void Get(string url, NameValueCollection headers, string contentType, OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure)
    {
        Send(HttpMethod.Get, url, headers, null, onCallSuccess, onCallFailure);
    }

    public void Post(string url, NameValueCollection headers, string contentType, string postBody, OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure)
    {
        // A null body is sent as an empty string, encoded as UTF-8.
        StringContent content = new StringContent(postBody ?? string.Empty, Encoding.UTF8);
        // The content type defaults to JSON, and the charset is always set to utf-8.
        content.Headers.ContentType = new MediaTypeHeaderValue(contentType ?? "application/json") { CharSet = "utf-8" };
        Send(HttpMethod.Post, url, headers, content, onCallSuccess, onCallFailure);
    }

    public void Delete(string url, NameValueCollection headers, string contentType, OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure)
    {
        Send(HttpMethod.Delete, url, headers, null, onCallSuccess, onCallFailure);
    }

    public void PostMultipartFormData(string url, NameValueCollection headers, NameValueCollection formData, MultipartFileUpload[] fileUploads, OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure)
    {
        MultipartFormDataContent content = new MultipartFormDataContent();
        foreach (string name in formData.AllKeys)
        {
            content.Add(new StringContent(formData[name]), name);
        }
        // A null array is treated as no files.
        foreach (MultipartFileUpload upload in fileUploads ?? new MultipartFileUpload[0])
        {
            // The stream is read only when the request is sent on the worker thread. Disposing the
            // request afterwards disposes this content with it.
            StreamContent file = new StreamContent(upload.stream);
            file.Headers.ContentType = new MediaTypeHeaderValue(upload.contentType ?? "application/octet-stream");
            content.Add(file, upload.name, upload.fileName);
        }
        Send(HttpMethod.Post, url, headers, content, onCallSuccess, onCallFailure);
    }

    void Send(HttpMethod method, string url, NameValueCollection headers, HttpContent content, OnHttpCallSuccess onCallSuccess, OnHttpCallFailure onCallFailure)
    {
        HttpRequestMessage request = new HttpRequestMessage(method, url) { Content = content };
        foreach (string name in headers.AllKeys)
        {
            // The return value is ignored, so a header the request collection won't take is
            // dropped without notice.
            request.Headers.TryAddWithoutValidation(name, headers[name]);
        }
        Task.Run(async () =>
        {
            try
            {
                // Request and response are disposed once the body is read, whether or not the call
                // succeeded.
                using (request)
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    // Response and content headers are merged, multiple values joined with commas,
                    // and names matched without regard to case.
                    Dictionary<string, string> responseHeaders = response.Headers.Concat(response.Content.Headers)
                        .ToDictionary(x => x.Key, x => string.Join(",", x.Value), StringComparer.OrdinalIgnoreCase);
                    int status = (int)response.StatusCode;
                    if (response.IsSuccessStatusCode)
                    {
                        // The closure captures the finished values; it runs later on the main
                        // thread.
                        answers.Enqueue(() => onCallSuccess(responseHeaders, status, body));
                    }
                    else
                    {
                        // A failure body is passed as UTF-8 text, not bytes.
                        answers.Enqueue(() => onCallFailure(responseHeaders, status, Encoding.UTF8.GetString(body)));
                    }
                }
            }
            catch (Exception e)
            {
                answers.Enqueue(() => onCallFailure(new Dictionary<string, string>(), (int)ApplicationCode.HttpClientError, e.Message));
            }
        });
    }

    void Update()
    {
        Action answer;
        // Drains everything queued since the last frame, in arrival order. A callback that throws
        // ends the loop and leaves the rest for the next frame.
        while (answers.TryDequeue(out answer))
        {
            answer();
        }
    }
}
