// Stand-in for MvvmCross 5's MvvmCross.Platform.Exceptions.MvxException, thrown by the IoC and navigation stand-ins.
using System;

namespace MvvmCross.Platform.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message) : base(message)
        {
        }

        public MvxException(Exception innerException, string message) : base(message, innerException)
        {
        }
    }
}
