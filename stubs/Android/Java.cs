// Stand-in of the Java.* bindings of Xamarin.Android: Object (with the boxing conversions the code uses), String,
// ICharSequence, Runnable, JavaSystem, File and ArrayList.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    /// <summary>Base of every bound Java object; a plain .NET object here.</summary>
    public class Object : IDisposable
    {
        public Object() { }
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(int value) => new Boxed(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static explicit operator int(Object value) => Convert.ToInt32(Unbox(value));

        static object Unbox(Object value) => value is Boxed b ? b.Value : value is String s ? s.ToString() : value;

        sealed class Boxed : Object
        {
            public Boxed(object value) { Value = value; }
            public object Value { get; }
            public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public interface ICharSequence : IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public char CharAt(int index) => value[index];
        public int Length() => value.Length;
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => value;
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable(Action action) { this.action = action; }
        public virtual void Run() => action?.Invoke();
    }

    /// <summary>What a chart series reads its points from.</summary>
    public interface IIterable : IEnumerable
    {
    }

    public static class JavaSystem
    {
        /// <summary>
        /// In this stub any key other than line.separator is read from the process environment
        /// instead of Java's system properties, so a key such as java.version gives null unless a
        /// variable of that name is set.
        /// </summary>
        public static string GetProperty(string key) => key == "line.separator" ? "\n" : System.Environment.GetEnvironmentVariable(key);
        public static string LineSeparator() => "\n";
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = path; }
        public string AbsolutePath { get; }
        public override string ToString() => AbsolutePath;
    }
}

namespace Java.Util
{
    public class ArrayList : Java.Lang.Object, Java.Lang.IIterable
    {
        readonly List<object> items = new List<object>();
        public bool Add(object item) { items.Add(item); return true; }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
