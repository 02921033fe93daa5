using System;

namespace MitaNix.Shared.Core.Exceptions
{
    /// <summary>
    /// An error the MitaNix applications can show or log as it is, optionally wrapping its cause
    /// </summary>
    [Serializable]
    public class MitaNixException : Exception
    {
        public MitaNixException(string message)
            : base(message)
        { }

        public MitaNixException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
