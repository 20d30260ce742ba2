using System;

namespace TWS_Interfaces
{
    /// <summary>
    /// The outcome of a call: an empty ErrorMessage means success.
    /// </summary>
    public class CResult
    {
        public string ErrorMessage { get; set; }

        public void ThrowIfError()
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
                throw new CTwsException(ErrorMessage);
        }
    }

    public class CResult<T> : CResult
    {
        public T Result { get; set; }
    }

    public class CTwsException : Exception
    {
        public CTwsException(string message) : base(message)
        {
        }
    }
}
