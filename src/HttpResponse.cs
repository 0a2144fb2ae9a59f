using System;

public class HttpResponse
{
    /// <summary>
    /// Body result code {"result":n}; 0 when the body has none.
    /// </summary>
    [Serializable]
    public class DataError : NetworkError
    {
    }

    public HttpRequestType requestType;
    public string data;
    public HttpResponseResult result;

    /// <summary>
    /// A failed request, or a reply whose body carries a negative result code.
    /// </summary>
    public bool IsError()
    {
        return result != HttpResponseResult.Ok || GetDataError().result < 0;
    }

    public HttpResponseResult GetErrorType()
    {
        return result;
    }

    public DataError GetDataError()
    {
        try
        {
            return JsonDecoder.FromJson<DataError>(data);
        }
        catch (Exception)
        {
            // A body that is not JSON (e.g. an HTTP error page) carries no result code.
            return new DataError();
        }
    }
}
