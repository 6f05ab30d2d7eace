/*
 * Shows a static C# event raised from a property setter: Start subscribes a logging handler and
 * then sets X, so the handler logs the event's text once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestScript : MonoBehaviour
{

    public delegate void TestEventDelegate(TestEventArgs e);
    private class clsTestEvent
    {
        private static int x;
        
        public static event TestEventDelegate TestEvent;
        private static void RaiseTestEvent(TestEventArgs e)
        {
            if (TestEvent != null)
                TestEvent(e);
        }

        public static int X
        {
            get { return x; }

            set
            {
                // The event fires before x is assigned, so a handler that reads X still sees the
                // old value, which is 0 on the first set.
                RaiseTestEvent(new TestEventArgs()
                {
                    clsInfo = "123"
                });
                x = value;
            }
        }
    }

    public class TestEventArgs : System.EventArgs
    {
        private string m_clsInfo;
        public string clsInfo
        {
            get { return m_clsInfo; }
            set { m_clsInfo = value; }
        }
    }

    void Start()
    {
        clsTestEvent.TestEvent += temp_TestEvent;
        clsTestEvent.X = 1;
    }
    private static void temp_TestEvent(TestEventArgs e)
    {
        Debug.Log(e.clsInfo);
    }
}
