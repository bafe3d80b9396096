namespace Privotec.Util
{
    /// <summary>
    /// API version of a request URL, passed as HttpHelper's urlVersion (0 when none is named).
    /// </summary>
    public enum UrlVersion
    {
        V1 = 1
    }
}
