/*
 * Declares one callback through which implementations receive exceptions reported to them.
 */
using System;

namespace Altatia.Backend
{
    public interface IExceptionHandler
    {
        void Report(Exception exception);
    }
}
