using System;

namespace CpcpAPI
{
    /// <summary>
    /// Result codes of the API and of the Cpcp service. The service sends them as ints in
    /// svcCallStatusNm.errorCodeNm, where CPCP_NO_ERROR means success.
    /// </summary>
    public enum CpcpError
    {
        CPCP_NO_ERROR = 0,
        CPCP_BAD_PARAMETER,
        CPCP_OPERATION_NOT_SUPPORTED,
        CPCP_NOT_SUPPORTED,
        CPCP_INTERNAL_EXCEPTION,
        CPCP_SERVICE_FAILURE,
    }

    /// <summary>
    /// The code and text that a CpcpException carries.
    /// </summary>
    public class ExceptionArgs
    {
        public CpcpError error;
        public string message;

        public ExceptionArgs(CpcpError error, string message)
        {
            this.error = error;
            this.message = message;
        }
    }

    /// <summary>
    /// Thrown by every Cpcp call that fails. Message is the text of its ExceptionArgs.
    /// </summary>
    public class CpcpException : Exception
    {
        public ExceptionArgs args;

        public CpcpException(ExceptionArgs args) : base(args.message)
        {
            this.args = args;
        }
    }
}
