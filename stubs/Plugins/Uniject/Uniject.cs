// Stand-in for Uniject, written for this project from its callers: not the library's code.

namespace Uniject
{
    /// <summary>
    /// A log with an optional prefix.
    /// </summary>
    public interface ILogger
    {
        string prefix { get; set; }

        void Log(string message);

        void Log(string message, object[] args);

        void LogWarning(string message, params object[] formatArgs);

        void LogError(string message, params object[] formatArgs);
    }

    /// <summary>
    /// A store of named ints and strings.
    /// </summary>
    public interface IStorage
    {
        int GetInt(string key, int defaultValue);

        void SetInt(string key, int value);

        string GetString(string key, string defaultValue);

        void SetString(string key, string val);
    }

    /// <summary>
    /// Platform helpers.
    /// </summary>
    public interface IUtil
    {
    }

    /// <summary>
    /// A finished HTTP request.
    /// </summary>
    public interface IHTTPRequest
    {
    }
}
