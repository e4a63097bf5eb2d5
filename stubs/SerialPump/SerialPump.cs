// Stand-in for the Windows serial driver's DataReceived event, which Mono never raises (a gap of
// Mono on Linux, not of the project). A background thread looks for every open SerialPort held by
// the open forms or by the given roots and, while one has bytes waiting, raises its DataReceived
// through SerialPort's own internal OnDataReceived.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace SerialPump
{
    public static class Pump
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly MethodInfo OnDataReceived = typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
        static readonly List<object> Roots = new List<object>();
        static Thread thread;

        public static void Start(params object[] roots)
        {
            lock (Roots)
            {
                Roots.AddRange(roots);
                if (thread != null)
                    return;
                thread = new Thread(Run) { IsBackground = true, Name = "SerialPump" };
                thread.Start();
            }
        }

        static void Run()
        {
            var args = (SerialDataReceivedEventArgs)Activator.CreateInstance(typeof(SerialDataReceivedEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { SerialData.Chars }, null);
            List<SerialPort> ports = new List<SerialPort>();
            for (int tick = 0; ; tick++)
            {
                Thread.Sleep(2);
                // The ports are looked for again every 20 ms, as a boot ROM answers within 100 ms of
                // the port's opening; between, the ones found are polled.
                if (tick % 10 == 0)
                    ports = FindPorts();
                foreach (SerialPort port in ports)
                {
                    try
                    {
                        if (port.IsOpen && port.BytesToRead > 0)
                            OnDataReceived.Invoke(port, new object[] { args });
                    }
                    catch (Exception)
                    {
                        // The port was closed by its owner meanwhile, as on Windows.
                    }
                }
            }
        }

        static List<SerialPort> FindPorts()
        {
            var found = new List<SerialPort>();
            var seen = new HashSet<object>(new ByReference());
            var queue = new Queue<object>();
            lock (Roots)
                Roots.ForEach(queue.Enqueue);
            try
            {
                foreach (Form form in Application.OpenForms)
                    queue.Enqueue(form);
            }
            catch (InvalidOperationException) { }

            for (int depth = 0; depth < 8 && queue.Count > 0; depth++)
            {
                var next = new Queue<object>();
                foreach (object o in queue)
                {
                    if (o == null || !seen.Add(o))
                        continue;
                    try
                    {
                        Visit(o, found, next);
                    }
                    catch (Exception)
                    {
                        // An object that changes or fails while it is looked at is passed over.
                    }
                }
                queue = next;
            }

            return found;
        }

        /// <summary>
        /// An array or collection whose items can be objects; one of numbers holds no port.
        /// </summary>
        static bool Holds(Type t)
        {
            if (t.IsArray)
                return !t.GetElementType().IsPrimitive;
            return typeof(IEnumerable).IsAssignableFrom(t) && (t.Namespace ?? "").StartsWith("System.Collections")
                && !t.GetGenericArguments().Any(a => a.IsPrimitive);
        }

        static void Visit(object o, List<SerialPort> found, Queue<object> next)
        {
            if (o is SerialPort)
                found.Add((SerialPort)o);
            else if (o is IEnumerable && !(o is string) && IsFramework(o.GetType()))
            {
                // A collection of numbers holds no port.
                if (Holds(o.GetType()))
                    foreach (object item in (IEnumerable)o)
                        if (item != null && !item.GetType().IsPrimitive)
                            next.Enqueue(item is DictionaryEntry ? ((DictionaryEntry)item).Value : Value(item));
            }
            else
            {
                for (Type t = o.GetType(); t != null && !IsFramework(t); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields))
                        if (f.FieldType == typeof(SerialPort) || !IsFramework(f.FieldType) || Holds(f.FieldType))
                            next.Enqueue(f.GetValue(o));
            }
        }

        static object Value(object item)
        {
            Type t = item.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
                return t.GetProperty("Value").GetValue(item, null);
            return item;
        }

        static bool IsFramework(Type t)
        {
            if (t.IsArray)
                return true;
            string name = t.Assembly.GetName().Name;
            return name == "mscorlib" || name.StartsWith("System") || name.StartsWith("Microsoft") || name == "ZedGraph";
        }

        class ByReference : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }
    }
}
