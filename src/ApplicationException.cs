/*
 * Exception that carries a string error code beside its text. Message is rebuilt on each read as
 * the code, " - " and the stored text, so the code shows wherever Message is logged. GetErrorCode
 * returns the bare code for callers that branch on it.
 */
using System;

public class ApplicationException : Exception
{
    private string code;

    private string _message;

    public ApplicationException (string errorCode) : base()
    {
        code = errorCode;
        // With only a code, Message reads like "E42 - " with nothing after the dash.
        _message = string.Empty;
    }

    public ApplicationException (string errorCode, string message) : base(message)
    {
        code = errorCode;
        _message = message;
    }

    public ApplicationException (string errorCode, string format, params object[] args) : base(String.Format(format, args))
    {
        code = errorCode;
        // The format is applied once for the base exception and once for the stored text, so both
        // always hold the same string.
        _message = string.Format(format, args);
    }

    public ApplicationException(string errorCode, string message, Exception innerException) : base(message, innerException)
    {
        code = errorCode;
        _message = message;
    }

    public ApplicationException(string errorCode, string format, Exception innerException, params object[] args) : base(String.Format(format, args), innerException)
    {
        code = errorCode;
        _message = string.Format(format, args);
    }

    public override string Message {
        get {
            return code + " - " + _message;
        }
    }

    public string GetErrorCode()
    {
        return code;
    }
}
