/*
 * Contract with one method that takes an exception to be notified about.
 */
using System;

namespace UConnector.Framework
{
    public interface IExceptionNotifier
    {
        void Notify(Exception exception);
    }
}
