/*
 * Separate exception type that carries a message and, optionally, the inner exception that caused
 * it.
 */
namespace License.Library.Exceptions
{
    public class ApiHttpException : System.Exception
    {
        public ApiHttpException(string message, System.Exception innerException) : base(message, innerException) { }

        public ApiHttpException(string message) : base(message) { }
    }
}
