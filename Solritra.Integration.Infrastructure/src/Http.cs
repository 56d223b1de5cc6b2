/*
 * Builds and sends one HTTP request through a fluent API. Callers create a builder for a URL,
 * chain setters, then call RequestAsync once. Headers and timeout go straight onto the builder's
 * own HttpClient. Body settings stay in fields until GetContent chooses between the multipart form
 * and a string body. RequestAsync picks the call by method, disposes the client and the response
 * after reading the body, and returns the text with its status, so one builder serves exactly one
 * request.
 */
using SOLRITRA.Integration.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Solritra.Integration.Infrastructure
{
    public class HttpBuilder
    {
        /// <summary>
        /// When set, GetResult throws HttpRequestException on a non-success status instead of
        /// returning the response.
        /// </summary>
        private bool _ensureSuccessStatusCode;

        private readonly HttpClient _httpClient;
        private readonly string _url;

        /// <summary>
        /// Created by the first SetFormField call; once it exists, GetContent sends it and ignores
        /// SetBody and SetMediaType.
        /// </summary>
        private MultipartFormDataContent _form;
        private string _mediaType;
        private HttpRequestMethod _method = HttpRequestMethod.GET;
        private string _body = "";
        private Encoding _encoding = Encoding.UTF8;

        public HttpBuilder(string url, HttpClientHandler handler = null)
        {
            _url = url;

            // With a caller's handler, disposeHandler false keeps the handler usable after
            // RequestAsync disposes this client, so several builders can share it.
            if (handler == null)
                _httpClient = new HttpClient();
            else
                _httpClient = new HttpClient(handler, disposeHandler: false);

            _httpClient.Timeout = TimeSpan.FromSeconds(30);
        }

        public static HttpBuilder Create(string url, HttpClientHandler handler = null)
        {
            return new HttpBuilder(url, handler);
        }

        public HttpBuilder SetEncoding(Encoding val)
        {
            _encoding = val;
            return this;
        }

        public HttpBuilder SetMediaType(string val)
        {
            _mediaType = val;
            return this;
        }

        public HttpBuilder SetBody(string val)
        {
            _body = val;
            return this;
        }

        public HttpBuilder SetMethod(HttpRequestMethod val)
        {
            _method = val;
            return this;
        }

        public HttpBuilder SetEnsureSuccessStatusCode()
        {
            _ensureSuccessStatusCode = true;
            return this;
        }

        /// <summary>
        /// The value is in seconds and replaces the 30 second default set in the constructor.
        /// </summary>
        public HttpBuilder SetTimeout(int val)
        {
            _httpClient.Timeout = TimeSpan.FromSeconds(val);
            return this;
        }

        public HttpBuilder SetFormField(string name, string val)
        {
            var content = new StringContent(val);

            AddFormContent(name, content);

            return this;
        }

        public HttpBuilder SetFormField(string name, byte[] val, string filename)
        {
            HttpContent content = new ByteArrayContent(val, 0, val.Length);

            AddFormContent(name, content, filename);

            return this;
        }

        /// <summary>
        /// Replaces any earlier Authorization header on the client; for example user "a" and
        /// password "b" give the bytes of "a:b", which encode to "YTpi".
        /// </summary>
        public HttpBuilder SetBasicAuthorization(string username, string password)
        {
            TryRemoveHeader("Authorization");

            //basic autorizacija - Basic QWxhZGRpbjpvcGVuIHNlc2FtZQ==  -- formatiran username:password je enkodovan u bazi64
            string auth = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(username + ":" + password));

            _httpClient.DefaultRequestHeaders.Add("Authorization", "Basic " + auth);

            return this;
        }

        /// <summary>
        /// Removes any header whose name matches ignoring case before adding;
        /// DefaultRequestHeaders.Add rejects content headers such as Content-Type, which are set
        /// through SetMediaType instead.
        /// </summary>
        public HttpBuilder SetHeader(string headerName, string value)
        {
            TryRemoveHeader(headerName);

            _httpClient.DefaultRequestHeaders.Add(headerName, value);

            return this;
        }

        public async Task<IHttpResponse> RequestAsync()
        {
            // Only POST, PUT and PATCH send this content; GET, DELETE and OPTIONS go out without a
            // body even if a body or form fields were set.
            var content = GetContent();

            HttpResponseMessage response;

            switch (_method)
            {
                case HttpRequestMethod.POST:
                    response = await _httpClient.PostAsync(_url, content);
                    break;
                case HttpRequestMethod.GET:
                    response = await _httpClient.GetAsync(_url);
                    break;
                case HttpRequestMethod.PUT:
                    response = await _httpClient.PutAsync(_url, content);
                    break;
                case HttpRequestMethod.DELETE:
                    response = await _httpClient.DeleteAsync(_url);
                    break;
                // PATCH and OPTIONS go through SendAsync, which builds an HttpRequestMessage
                // carrying the method name as text.
                case HttpRequestMethod.PATCH:
                    response = await SendAsync("PATCH", content);
                    break;
                case HttpRequestMethod.OPTIONS:
                    response = await SendAsync("OPTIONS");
                    break;
                default:
                    throw new InvalidOperationException("Unknown http method!");
            }

            // Disposing the client here means a second RequestAsync on the same builder fails with
            // ObjectDisposedException; the response is disposed only after GetResult has read its
            // body.
            using (_httpClient)
            using (response)
            {
                return await GetResult(response);
            }
        }

        /// <summary>
        /// Parts are added in call order; a part with a file name gets a filename in its
        /// Content-Disposition, while one without becomes a plain form field.
        /// </summary>
        private void AddFormContent(string name, HttpContent content, string fileName = null)
        {
            if (_form == null)
                _form = new MultipartFormDataContent();

            if (string.IsNullOrWhiteSpace(fileName))
                _form.Add(content, name);
            else
                _form.Add(content, name, fileName);
        }

        /// <summary>
        /// The form comes first if any field was set, then the body with the given media type,
        /// otherwise the body as text/plain; with no SetBody call an empty body is sent.
        /// </summary>
        private HttpContent GetContent()
        {
            if (_form != null)
                return _form;

            if (!string.IsNullOrWhiteSpace(_mediaType))
                return new StringContent(_body, _encoding, _mediaType);
            else
                return new StringContent(_body, _encoding);
        }

        /// <summary>
        /// new Uri needs an absolute URL here, so a relative _url throws UriFormatException for
        /// PATCH and OPTIONS only.
        /// </summary>
        private Task<HttpResponseMessage> SendAsync(string method, HttpContent content = null)
        {
            var request = new HttpRequestMessage
            {
                Method = new HttpMethod(method),
                Content = content,
                RequestUri = new Uri(_url),
            };

            return _httpClient.SendAsync(request);
        }

        /// <summary>
        /// When no name matches, FirstOrDefault returns a default pair whose Key is null, which the
        /// check below skips.
        /// </summary>
        private void TryRemoveHeader(string headerName)
        {
            var header = _httpClient.DefaultRequestHeaders.FirstOrDefault(x => x.Key.ToUpper() == headerName.ToUpper());

            if (!string.IsNullOrWhiteSpace(header.Key))
                _httpClient.DefaultRequestHeaders.Remove(header.Key);
        }

        /// <summary>
        /// With the flag set, a failing status throws before the body is read; without it the
        /// failure comes back with IsSuccessStatusCode false and the body text.
        /// </summary>
        private async Task<IHttpResponse> GetResult(HttpResponseMessage response)
        {
            if (_ensureSuccessStatusCode)
                response.EnsureSuccessStatusCode();

            string content = await response.Content.ReadAsStringAsync();

            return new HttpResponse
            {
                Data = content,
                IsSuccessStatusCode = response.IsSuccessStatusCode,
                StatusCode = (int)response.StatusCode,
                RequestMessage = response.RequestMessage
            };
        }
    }

    public enum HttpRequestMethod
    {
        POST,
        GET,
        PUT,
        DELETE,
        PATCH,
        OPTIONS
    }

    /// <summary>
    /// Holds the values RequestAsync gathers from the response: the whole body as a string, the
    /// numeric status and the request that produced it.
    /// </summary>
    public class HttpResponse : IHttpResponse
    {
        public string Data { get; set; }

        public int StatusCode { get; set; }

        public bool IsSuccessStatusCode { get; set; }

        public HttpRequestMessage RequestMessage { get; set; }
    }
}
