using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using common.x.tinyjson;
using UnityEngine;

/// <summary>
/// Plain web calls for the asset bundles and analytics, outside the online client. Each call runs
/// on a worker thread and reports on the main thread, from Update, through its CallResponse:
/// error 0 and the answer (a JSON file decoded to dictionaries and lists, or an asset bundle under
/// "AssetBundle"), or the HTTP status (ApplicationCode.HttpClientError when no answer came). The
/// ProgressStatus a call returns shows its progress and error meanwhile.
/// </summary>
public class WWWCallHelper : Singleton<WWWCallHelper>
{
    public enum FileType
    {
        json
    }

    public delegate void CallResponse(object response, int error);

    public class ProgressStatus
    {
        public float progress;
        public string error;
    }

    /// <summary>
    /// How a finished call's bytes become its answer: the error it reports and the response.
    /// </summary>
    delegate int Reader(byte[] body, out object response);

    readonly ConcurrentQueue<Action> answers = new ConcurrentQueue<Action>();
    HttpClient client;

    public void Initialize()
    {
        if (client == null)
        {
            client = new HttpClient();
        }
    }

    public ProgressStatus Call(string url, CallResponse callback)
    {
        return Send(new HttpRequestMessage(HttpMethod.Get, url), callback, ReadJson, null);
    }

    /// <summary>
    /// Fetches an asset bundle; a non-zero crc must match the CRC-32 of its bytes, or the bundle
    /// comes with an error.
    /// </summary>
    public ProgressStatus Call(string url, CallResponse callback, int version, uint crc)
    {
        return Send(new HttpRequestMessage(HttpMethod.Get, url), callback, (byte[] body, out object response) =>
        {
            response = new Dictionary<string, object> { { "AssetBundle", AssetBundle.LoadFromMemory(body) } };
            return crc == 0 || Crc32(body) == crc ? 0 : 1;
        }, null);
    }

    public ProgressStatus Call(string url, CallResponse callback, WWWForm form, FileType fileType, Action<ProgressStatus> onProgress)
    {
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(form.data) };
        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
        return Send(request, callback, ReadJson, onProgress);
    }

    public ProgressStatus Call(string url, CallResponse callback, byte[] data, Dictionary<string, string> headers, FileType fileType, Action<ProgressStatus> onProgress)
    {
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(data) };
        foreach (KeyValuePair<string, string> header in headers ?? new Dictionary<string, string>())
        {
            if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
            {
                request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }
        return Send(request, callback, ReadJson, onProgress);
    }

    static int ReadJson(byte[] body, out object response)
    {
        response = Json.Decode(System.Text.Encoding.UTF8.GetString(body));
        return 0;
    }

    ProgressStatus Send(HttpRequestMessage request, CallResponse callback, Reader reader, Action<ProgressStatus> onProgress)
    {
        Initialize();
        ProgressStatus status = new ProgressStatus();
        Task.Run(async () =>
        {
            object response = null;
            int error;
            try
            {
                using (request)
                using (HttpResponseMessage answer = await client.SendAsync(request))
                {
                    byte[] body = await answer.Content.ReadAsByteArrayAsync();
                    error = answer.IsSuccessStatusCode ? reader(body, out response) : (int)answer.StatusCode;
                    status.error = error == 0 ? null : answer.IsSuccessStatusCode ? "CRC mismatch" : answer.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = (int)online.common.ApplicationCode.HttpClientError;
                status.error = e.Message;
            }
            answers.Enqueue(() =>
            {
                status.progress = 1f;
                if (onProgress != null)
                {
                    onProgress(status);
                }
                if (callback != null)
                {
                    callback(response, error);
                }
            });
        });
        return status;
    }

    static uint Crc32(byte[] data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in data)
        {
            crc ^= b;
            for (int i = 0; i < 8; i++)
            {
                crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
        }
        return ~crc;
    }

    void Update()
    {
        Action answer;
        while (answers.TryDequeue(out answer))
        {
            answer();
        }
    }
}
