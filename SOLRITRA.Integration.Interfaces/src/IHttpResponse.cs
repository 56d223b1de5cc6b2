namespace SOLRITRA.Integration.Interfaces
{
  using System.Net.Http;

  /// <summary>
  /// The answer to an HTTP request.
  /// </summary>
  public interface IHttpResponse
  {
    string Data { get; }

    int StatusCode { get; }

    bool IsSuccessStatusCode { get; }

    HttpRequestMessage RequestMessage { get; }
  }
}
