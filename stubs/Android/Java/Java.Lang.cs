// Stand-in for Mono.Android's Java interop (Java.Lang): the base of the Android objects, Java
// exceptions and the reflection the app uses on them, done with .NET reflection.
using System;
using System.Reflection;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Class Class => new Class(GetType());

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }

        public void PrintStackTrace()
        {
            Console.Error.WriteLine(this);
        }
    }

    public class NoSuchFieldException : Exception
    {
        public NoSuchFieldException(string name) : base(name)
        {
        }
    }

    public sealed class Class : Object
    {
        readonly Type _type;

        internal Class(Type type)
        {
            _type = type;
        }

        /// <summary>
        /// Finds a field declared on the class or one of its bases, private ones included.
        /// </summary>
        public Reflect.Field GetDeclaredField(string name)
        {
            for (var type = _type; type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                    return new Reflect.Field(field);
            }
            throw new NoSuchFieldException(name);
        }
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Field : Object
    {
        readonly FieldInfo _field;

        internal Field(FieldInfo field)
        {
            _field = field;
        }

        public bool Accessible { get; set; }

        public void Set(Object obj, Object value)
        {
            if (!Accessible && !_field.IsPublic)
                throw new Exception("IllegalAccessException: " + _field.Name);
            _field.SetValue(obj, value);
        }
    }
}
