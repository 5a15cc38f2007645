/*
 * Extends the log4net pattern layout with named conversion patterns that each print one value from
 * the logging event's property bag. CreatePatternParser builds the base parser and then adds an
 * entry for every custom name, so a pattern keyword such as %EventId resolves to a converter whose
 * constructor supplies that same name as its property key. When an event is formatted, each
 * converter looks up its key in the event's Properties and writes what it finds, except the
 * thread-name converter, which writes the event's ThreadName. The static name strings are shared
 * by the registration code and the converter constructors, so one string fixes both the keyword
 * and the key.
 */
using System.IO;

using log4net.Layout;
using log4net.Layout.Pattern;
using log4net.Core;
using log4net.Util;

using Valdera.Kernel.Reflection;
using Valdera.Kernel.Util;
namespace Valdera.Kernel.Core.Log4Net
{
    /// <summary>
    /// Adds custom pattern names that print values stored in event properties by the logger
    /// wrapper; the names here must match the keys used there.
    /// </summary>
    internal sealed class PrinoraLog4NetPatternLayout : PatternLayout
    {
        /// <summary>
        /// Each string is used twice, as the keyword registered with the parser and as the property
        /// key read by the matching converter; for example Pattern_EventId makes "%EventId" print
        /// loggingEvent.Properties["EventId"].
        /// </summary>
        internal static string Pattern_DateTime = "DateTime";
        internal static string Pattern_EventId = "EventId";
        internal static string Pattern_ThreadId = "ThreadId";
        /// <summary>
        /// "thread" is already a built-in log4net keyword, so registering it here replaces the
        /// built-in converter instead of adding a new keyword.
        /// </summary>
        internal static string Pattern_ThreadName = "thread";
        internal static string Pattern_Tab = "Tab";
        internal static string Pattern_ExceptionFullStackTrace = "ExceptionFullStackTrace";
        internal static string Pattern_ExceptionErrorTrace = "ExceptionErrorTrace";
        internal static string Pattern_EventType = "EventType";
        internal static string Pattern_Section = "Section";
        internal static string Pattern_ServerId = "ServerId";

        /// <summary>
        /// Subclasses only fix the key. Each has a parameterless constructor, so the parser can
        /// create it from the Type stored in its ConverterInfo without any arguments.
        /// </summary>
        internal abstract class AbstractPropertyPatternConverter : PatternLayoutConverter
        {
            /// <summary>
            /// Set once by the constructor and read on every Convert call.
            /// </summary>
            string _propertyName;

            protected AbstractPropertyPatternConverter(string propertyName)
            {
                _propertyName = propertyName;
            }

            /// <summary>
            /// Writes the raw property value; if the key is absent nothing useful is printed.
            /// </summary>
            protected override void Convert(TextWriter writer, LoggingEvent loggingEvent)
            {
                // A value that is present is written through its ToString, so the type stored by
                // the caller decides how the text looks.
                writer.Write(loggingEvent.Properties[_propertyName]);
            }
        }

        internal sealed class CurrentThreadIdPatternConverter : AbstractPropertyPatternConverter
        {
            public CurrentThreadIdPatternConverter()
                : base(Pattern_ThreadId)
            { }
        }

        /// <summary>
        /// Prints the event's thread name, because registering under "thread" overrides the
        /// built-in thread converter; the wrapper never sets a "thread" property.
        /// </summary>
        internal sealed class CurrentThreadNamePatternConverter : AbstractPropertyPatternConverter
        {
            public CurrentThreadNamePatternConverter()
                : base(Pattern_ThreadName)
            { }

            /// <summary>
            /// Ignores the key passed to the base constructor and reads the event's own thread
            /// name, so the output does not depend on the event's properties.
            /// </summary>
            protected override void Convert(TextWriter writer, LoggingEvent loggingEvent)
            {
                writer.Write(loggingEvent.ThreadName);
            }
        }

        internal sealed class ExceptionFullStackTracePatternConverter : AbstractPropertyPatternConverter
        {
            public ExceptionFullStackTracePatternConverter()
                : base(Pattern_ExceptionFullStackTrace)
            { }
        }

        internal sealed class ExceptionErrorTracePatternConverter : AbstractPropertyPatternConverter
        {
            public ExceptionErrorTracePatternConverter()
                : base(Pattern_ExceptionErrorTrace)
            { }
        }

        internal sealed class SectionPatternConverter : AbstractPropertyPatternConverter
        {
            public SectionPatternConverter()
                : base(Pattern_Section)
            { }
        }
        
        internal sealed class EventTypePatternConverter : AbstractPropertyPatternConverter
        {
            public EventTypePatternConverter()
                : base(Pattern_EventType)
            { }
        }

        internal sealed class ServerIdPatternConverter : AbstractPropertyPatternConverter
        {
            public ServerIdPatternConverter()
                : base(Pattern_ServerId)
            { }
        }

        internal sealed class EventIdPatternConverter : AbstractPropertyPatternConverter
        {
            public EventIdPatternConverter()
                : base(Pattern_EventId)
            { }
        }

        /// <summary>
        /// Prints the "DateTime" property, not the event's timestamp; if that property is missing
        /// the field is left empty. The built-in %date keyword is a different name and keeps
        /// working.
        /// </summary>
        internal sealed class DateTimePatternConverter : AbstractPropertyPatternConverter
        {
            public DateTimePatternConverter()
                : base(Pattern_DateTime)
            { }
        }
        /// <summary>
        /// Writes nothing of its own: the text comes only from the "Tab" property, so no tab
        /// appears unless that property holds one.
        /// </summary>
        internal sealed class TabPatternConverter : AbstractPropertyPatternConverter
        {
            public TabPatternConverter()
                : base(Pattern_Tab)
            { }
        }



        
        public PrinoraLog4NetPatternLayout()
        {
            // False tells log4net the pattern renders the exception itself, so appenders do not
            // add the exception text again.
            IgnoresException = false;
        }

        /// <summary>
        /// Registering after the base parser replaces any built-in converter of the same name,
        /// including "thread". The parser's registry holds ConverterInfo entries.
        /// </summary>
        protected override PatternParser CreatePatternParser(string pattern)
        {
            // The base parser comes first so its registry already holds the built-in converters;
            // the assignments below then overwrite any entry with the same name and add the rest.
            // Creating the base parser after them would not keep the built-ins, because they are
            // already present before this method adds its entries, so the order is what lets
            // "thread" be replaced.
            var parser =  base.CreatePatternParser(pattern);
            // Each entry pairs a keyword with a converter type; changing a name field changes both
            // the keyword and the property key read.
            parser.PatternConverters[Pattern_Section] = new ConverterInfo { Name = Pattern_Section, Type = typeof(SectionPatternConverter) };
            parser.PatternConverters[Pattern_DateTime] = new ConverterInfo { Name = Pattern_DateTime, Type = typeof(DateTimePatternConverter) };
            parser.PatternConverters[Pattern_ThreadId] = new ConverterInfo { Name = Pattern_ThreadId, Type = typeof(CurrentThreadIdPatternConverter) };
            parser.PatternConverters[Pattern_ThreadName] = new ConverterInfo { Name = Pattern_ThreadName, Type = typeof(CurrentThreadNamePatternConverter) };
            parser.PatternConverters[Pattern_EventType] = new ConverterInfo { Name = Pattern_EventType, Type = typeof(EventTypePatternConverter) };
            parser.PatternConverters[Pattern_ServerId] = new ConverterInfo { Name = Pattern_ServerId, Type = typeof(ServerIdPatternConverter) };
            parser.PatternConverters[Pattern_EventId] = new ConverterInfo { Name = Pattern_EventId, Type = typeof(EventIdPatternConverter) };
            parser.PatternConverters[Pattern_Tab] = new ConverterInfo { Name = Pattern_Tab, Type = typeof(TabPatternConverter) };
            parser.PatternConverters[Pattern_ExceptionFullStackTrace] = new ConverterInfo { Name = Pattern_ExceptionFullStackTrace, Type = typeof(ExceptionFullStackTracePatternConverter) };
            parser.PatternConverters[Pattern_ExceptionErrorTrace] = new ConverterInfo { Name = Pattern_ExceptionErrorTrace, Type = typeof(ExceptionErrorTracePatternConverter) };
            return parser;
        }

        /// <summary>
        /// Adds nothing to the base formatting.
        /// </summary>
        public override void Format(TextWriter writer, LoggingEvent loggingEvent)
        {
            // Delegates entirely to the base class, which runs the converters built by
            // CreatePatternParser in pattern order.
            base.Format(writer, loggingEvent);
        }

        /// <summary>
        /// Exposes the protected parser factory to code in this assembly.
        /// </summary>
        internal PatternParser GetPatternParser(string pattern) { return CreatePatternParser(pattern); }
    }
}
