// Stand-in for Java.Lang (Xamarin.Android's Java peer types): plain .NET classes, no JVM behind them.
using System;

namespace Java.Lang
{
    /// <summary>
    /// Plain .NET peers: Object prints an implicitly converted int or string, otherwise the .NET
    /// type name, where Java's toString gives the class name and a hash code.
    /// </summary>
    public class Class
    {
        private readonly Type type;
        public Class(Type type) { this.type = type; }
        public override string ToString() { // Like Xamarin's "class crc64….Name": one package segment, then the type name.
            return "class " + (type.Namespace ?? "").Replace(".", "").ToLowerInvariant() + "." + type.Name; }
    }

    public class Object : IDisposable
    {
        private object boxed;

        public Object() { }

        public Class Class { get { return new Class(GetType()); } }

        public virtual void Dispose() { }

        public override string ToString() { return boxed != null ? boxed.ToString() : base.ToString(); }

        public static implicit operator Object(int value) { return new Object { boxed = value }; }
        public static implicit operator Object(string value) { return value == null ? null : new Object { boxed = value }; }
        public static explicit operator int(Object value) { return (int)value.boxed; }
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public interface ICharSequence
    {
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string value;
        public String(string s) { value = s; }
        public override string ToString() { return value; }
    }

    public sealed class Integer : Object
    {
        public static string ToHexString(int i) { return ((uint)i).ToString("x"); }
    }
}
