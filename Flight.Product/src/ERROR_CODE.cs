namespace Flight.Product
{
    /// <summary>
    /// Error numbers the stop windows' input rules return in a ResultInfo: success is 0 (the
    /// result's "no error"), a bad input -1 as the other input rules give it.
    /// </summary>
    public enum ERROR_CODE
    {
        E_SUCCESS = 0,
        E_INVALID_PARAM = -1,
    }
}
