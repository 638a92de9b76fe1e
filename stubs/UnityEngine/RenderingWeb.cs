// Stand-in for the Unity engine: WWWForm and WWW; requests really go out over HTTP (System.Net.Http).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Builds a request body from the fields added so far and posts it with one shared HttpClient
    /// on a background task. WWW reads the form's data and headers once, in its constructor, and
    /// error and MoveNext both wait on the done flag that the task sets last.
    /// </summary>
    public class WWWForm
    {
        class Field
        {
            public string name;
            public byte[] value;
            public string fileName;   // null for a plain text field
            public string mimeType;
        }

        List<Field> fields = new List<Field>();
        string boundary = "----standin" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value)
        {
            fields.Add(new Field { name = fieldName, value = Encoding.UTF8.GetBytes(value ?? "") });
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            fields.Add(new Field
            {
                name = fieldName,
                value = contents ?? new byte[0],
                fileName = fileName ?? fieldName + ".dat",
                mimeType = mimeType ?? "application/octet-stream"
            });
        }

        bool Multipart
        {
            get
            {
                foreach (Field f in fields)
                    if (f.fileName != null) return true;
                return false;
            }
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = Multipart ? "multipart/form-data; boundary=\"" + boundary + "\""
                                              : "application/x-www-form-urlencoded";
                return h;
            }
        }

        // The request body: multipart/form-data when binary data was added, else url-encoded.
        public byte[] data
        {
            get
            {
                MemoryStream m = new MemoryStream();
                if (!Multipart)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (Field f in fields)
                    {
                        if (sb.Length > 0) sb.Append('&');
                        sb.Append(Uri.EscapeDataString(f.name)).Append('=')
                          .Append(Uri.EscapeDataString(Encoding.UTF8.GetString(f.value)));
                    }
                    byte[] b = Encoding.UTF8.GetBytes(sb.ToString());
                    m.Write(b, 0, b.Length);
                    return m.ToArray();
                }
                foreach (Field f in fields)
                {
                    string head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"";
                    if (f.fileName != null)
                        head += "; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mimeType;
                    else
                        head += "\r\nContent-Type: text/plain; charset=utf-8";
                    head += "\r\n\r\n";
                    Write(m, head);
                    m.Write(f.value, 0, f.value.Length);
                    Write(m, "\r\n");
                }
                Write(m, "--" + boundary + "--\r\n");
                return m.ToArray();
            }
        }

        static void Write(Stream s, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }
    }

    // A web request run on a background task. A coroutine can `yield return` it: as an IEnumerator it
    // keeps the coroutine waiting (MoveNext is true) until the request is done.
    public class WWW : IEnumerator
    {
        static readonly HttpClient client = new HttpClient();

        volatile bool done;
        string failure;

        public WWW(string url, WWWForm form)
        {
            HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, url);
            ByteArrayContent content = new ByteArrayContent(form.data);
            foreach (KeyValuePair<string, string> h in form.headers)
                content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            req.Content = content;
            Send(req);
        }

        void Send(HttpRequestMessage req)
        {
            Task.Run(async () =>
            {
                try
                {
                    // The response body is released unread, so this stub keeps only whether the
                    // request failed, unlike Unity's WWW, which also gives the returned text and
                    // bytes.
                    using (HttpResponseMessage res = await client.SendAsync(req))
                    {
                        if (!res.IsSuccessStatusCode)
                            failure = (int)res.StatusCode + " " + res.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
                done = true;
            });
        }

        public string error { get { return done ? failure : null; } }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !done; }
        void IEnumerator.Reset() { }
    }
}
