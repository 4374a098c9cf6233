/*
 * Exception raised when payroll batch setup fails, carrying a message and optionally the exception
 * that caused it.
 */
using System;

namespace Sage.MINOVIO.CloudIntegration.EntityPosting
{
    public class EntityPostingException : Exception
    {
        public EntityPostingException(string message): base(message)
        {
        }
        public EntityPostingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
