// Stands in for Unity's Android Java bridge (AndroidJavaClass / AndroidJavaObject). There is no Java
// side: every Call is logged in StandIn.AndroidCalls and to the log (Debug.Log) as "method(arg, ...)"
// and does nothing else.
// So `download` only logs the address, and the billing call `startPayActivity` answers unpaid:
// nothing is paid. Only a test's own StandIn.SendMessage (what the real plugin's UnitySendMessage
// does on success) can reach the game.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string description;

        public AndroidJavaObject(string className, params object[] args) { description = className; }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(description + "." + fieldName);
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            string call = methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(a => Convert.ToString(a))) + ")";
            lock (StandIn.AndroidCalls) StandIn.AndroidCalls.Add(call);
            Debug.Log(call);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default(T);
        }

        public void Dispose() { }
        public override string ToString() { return description; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
