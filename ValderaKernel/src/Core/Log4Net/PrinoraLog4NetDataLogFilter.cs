/*
 * Passes or denies log4net events by their event-type property. With Allow true only data events
 * ('D') stay Neutral; with Allow false only the other events do.
 */
using log4net.Core;
using log4net.Filter;

namespace Valdera.Kernel.Core.Log4Net
{
    internal sealed class PrinoraLog4NetDataLogFilter : FilterSkeleton
    {
        private bool _allow;
        public bool Allow 
        {
            get { return _allow;}
            set { _allow = value;}
        }

        public override FilterDecision Decide(LoggingEvent loggingEvent)
        {
            // A missing property, or one that is not a char, counts as not a data event.
            var isDataLog =  ((loggingEvent.Properties[PrinoraLog4NetPatternLayout.Pattern_EventType] as char?) == 'D');
            return (isDataLog == Allow) ? FilterDecision.Neutral : FilterDecision.Deny;
        }
    }
}
