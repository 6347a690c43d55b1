/*
 * IError that wraps an exception so it can travel along IError-based failure paths.
 */
using System;

namespace Lanvivia.Error
{
    public class ExceptionError : IError
    {
        private readonly Exception exception;

        public ExceptionError(Exception exception)
        {
            this.exception = exception;
        }

        public void Log()
        {
        }
    }
}
