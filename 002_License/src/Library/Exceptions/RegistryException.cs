/*
 * Second exception type with the same two constructors, so callers can catch it on its own.
 */
namespace License.Library.Exceptions
{
    public class RegistryException : System.Exception
    {
        public RegistryException(string message, System.Exception innerException) : base(message, innerException) { }

        public RegistryException(string message) : base(message) { }
    }
}
