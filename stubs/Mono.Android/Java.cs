// Stand-in for Mono.Android's Java.Lang.Object, Java.IO.File, Java.Util.UUID and Java.Net: not the
// real Android runtime. Files are plain paths of this machine.
using System;

namespace Java.Lang
{
    /// <summary>
    /// Base of the objects the Android side hands out (contexts, devices, services).
    /// </summary>
    public class Object : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string _path;

        public File(string pathname)
        {
            _path = pathname ?? throw new ArgumentNullException(nameof(pathname));
        }

        public bool Exists() => System.IO.File.Exists(_path) || System.IO.Directory.Exists(_path);

        public override string ToString() => _path;
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid _value;

        UUID(Guid value)
        {
            _value = value;
        }

        /// <summary>
        /// Reads the 8-4-4-4-12 hexadecimal form; anything else throws.
        /// </summary>
        public static UUID FromString(string name)
        {
            if (name == null || !Guid.TryParseExact(name, "D", out var value))
            {
                throw new ArgumentException("Invalid UUID string: " + name);
            }
            return new UUID(value);
        }

        public override bool Equals(object obj) => obj is UUID other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString("D");
    }
}

namespace Java.Net
{
    /// <summary>
    /// Thrown by a Bluetooth socket stream used while not connected.
    /// </summary>
    public class SocketException : System.IO.IOException
    {
        public SocketException(string message)
            : base(message)
        {
        }
    }
}
