// Stand-in for the Java types the Xamarin.Android bindings expose to MainActivity (Java.Lang, Java.Net).
namespace Java.Lang
{
    public sealed class String
    {
        readonly string value;
        String(string value) { this.value = value; }
        public static explicit operator String(string value) => value == null ? null : new String(value);
        public override string ToString() => value;
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }
}

namespace Java.Net
{
    /// <summary>
    /// Derives straight from System.Exception in this stub, unlike the real binding, which derives
    /// from Java.IO.IOException.
    /// </summary>
    public class MalformedURLException : System.Exception
    {
        public MalformedURLException(string message) : base(message) { }
    }
}
