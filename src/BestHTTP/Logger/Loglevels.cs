namespace BestHTTP.Logger
{
    /// <summary>
    /// Represents the level of logs displayed by the plugin.
    /// </summary>
    public enum Loglevels
    {
        /// <summary>
        /// Log everything.
        /// </summary>
        All = 0,

        /// <summary>
        /// Log Information, Warnings, Errors and Exceptions.
        /// </summary>
        Information,

        /// <summary>
        /// Log Warnings, Errors and Exceptions.
        /// </summary>
        Warning,

        /// <summary>
        /// Log Errors and Exceptions.
        /// </summary>
        Error,

        /// <summary>
        /// Log only the exceptions.
        /// </summary>
        Exception,

        /// <summary>
        /// Nothing will be logged.
        /// </summary>
        None
    }
}
