/*
 * Holds one unit of queued work: an untyped payload, its task kind, a test counter and a creation
 * stamp. All four are plain settable properties with no checks.
 */
using System;
namespace Eai.Services.Declarations.Desktop
{
    // Task possible
    internal class EdiTask
    {
        private object  _process;
        private TaskEnum _type;
        private int _nbTest;
        private long _timeCreate;
        public EdiTask()
        {
            // The stamp is the ticks since local midnight, not since a fixed epoch, so it carries
            // no date.
            _timeCreate = DateTime.Now.TimeOfDay.Ticks ;
        }
        public long TimeCreate
        {
            get { return (_timeCreate); }
            set { _timeCreate = value; }
        }
        public int NbTest
        {
            get { return (_nbTest); }
            set { _nbTest = value; }
        }
        public object Process
        {
            get { return (_process); }
            set { _process = value; }
        }
        public TaskEnum Type  
        {
            get { return (_type); }
            set { _type = value; }
        }

    }
}
