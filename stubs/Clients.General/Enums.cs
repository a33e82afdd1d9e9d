// Stand-in for the maker's shared client library Clients.General: the members this project calls.
namespace Clients.General.Enums
{
    /// <summary>
    /// Whether a response that carries an exception is logged as an error with it.
    /// </summary>
    public enum HandlingType
    {
        None,
        Full
    }

    /// <summary>
    /// Formatted logs the line from GetLogStringFunc; Unformatted the library's plain line.
    /// </summary>
    public enum LoggingType
    {
        Formatted,
        Unformatted
    }
}
