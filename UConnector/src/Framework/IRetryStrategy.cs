namespace UConnector.Framework
{
    public interface IRetryStrategy
    {
        /// <summary>
        /// Returns true if the retryStrategy allows another try
        /// </summary>
        /// <returns>True if another retry is allowed</returns>
        bool Retry(int retryIterationNumber);
    }
}
