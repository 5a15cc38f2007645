/*
 * Tests for the page engine, all running against the shared ValdazaServer.Server instance. They
 * compile and evaluate expressions through a global compile context, and they create and remove
 * sessions under their own keys. They also convert old style attributes, dispatch a JSON service
 * request into a prog resource's DataSource, and write fake-connector output to files. The
 * remaining tests set an expression property whose element has no setter, and open WinForms
 * dialogs that a timer closes. Any test that changes server state puts it back, either at its end
 * or in a finally block.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Valdaza.Kernel.Core.Connector;
using Valdaza.Kernel.Core.Converter;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.Server;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Desktop.Forms;
using Valdera.Kernel.Expressions;
using Xunit;

namespace Backend.Tests.Engine
{
    public class PageEngineTests
    {
        /// <summary>
        /// Compiles the text in a fresh context for the "_global" site, with no resource manager,
        /// then evaluates it with an empty evaluation context. The boxed result is returned so the
        /// tests can compare it with ints and strings.
        /// </summary>
        private static object _eval(string expression)
        {
            ProgCompileContext context = new ProgCompileContext(ValdazaServer.Server, null, "_global");
            return context.Compile(expression).GetValue(new VallaraEvaluationContext(), null);
        }

        [Fact]
        public void PageExpressionsAreCompiledAndEvaluatedWithTheirPrecedence()
        {
            // Multiplication binds first: 2 * 3 = 6, then 1 + 6 = 7. Assert.Equal compares through
            // object.Equals here, so the result has to be a boxed int for the test to pass.
            Assert.Equal(7, _eval("1 + 2 * 3"));
            Assert.Equal(9, _eval("(1 + 2) * 3"));
            // The & operator joins two string literals into one string.
            Assert.Equal("abcd", _eval("\"ab\" & \"cd\""));
        }

        [Fact]
        public void CleanAllAsTheDeclarationsPageCallsItDropsTheServersSessions()
        {
            ValdazaServer server = ValdazaServer.Server;
            // GetSession registers the session under "k1", so LookupSession has to return this
            // same instance.
            ValdazaSession session = server.GetSession("k1", new ValdazaSite(server, "demo"));
            Assert.Same(session, server.LookupSession("k1"));

            server.CleanAll();

            Assert.Null(server.LookupSession("k1"));
        }

        [Fact]
        public void AnEndedSessionIsRemovedWithoutAnEventHandler()
        {
            ValdazaServer server = ValdazaServer.Server;
            server.GetSession("k2", new ValdazaSite(server, "demo"));

            // Removing the session with no end handler attached has to unregister it just the
            // same.
            server.RemoveSession("k2");

            Assert.Null(server.LookupSession("k2"));
        }

        [Fact]
        public void OldPagesStylesEndingWithASemicolonAndASpaceAreConverted()
        {
            XmlDocument doc = new XmlDocument();
            // Each style value ends in "; ", and the second one also has a doubled semicolon. The
            // converters have to split these into plain attributes without the trailing separators
            // or spaces.
            doc.LoadXml("<page><element style='color: red; ' /><element style='width: 2;; ' /></page>");
            XmlElement first = (XmlElement)doc.DocumentElement.ChildNodes[0], second = (XmlElement)doc.DocumentElement.ChildNodes[1];

            new ValdazaConverterV1toV2().Convert(first);
            new ValdazaConverterV2toV2b().Convert(second);

            Assert.Equal("red", first.GetAttribute("color"));
            Assert.Equal("2", second.GetAttribute("width"));
        }

        [Fact]
        public void AServiceParameterWithAQuoteStaysOneStringInTheProgDataSource()
        {
            ValdazaServer server = ValdazaServer.Server;
            // This site carries its own compile context, which is bound to the "demo" resource
            // manager. The session's CompileContext comes from this site.
            ValdazaSite site = new ValdazaSite(server, "demo") { ProgCompileContext = new ProgCompileContext(server, server.GetResourceManager("demo"), "demo") };
            ValdazaSession session = server.GetSession("k3", site);
            // Names kept as they are: under Mono the HTML encoder's web configuration empties the appSettings of the tests after.
            server.NoEncode = true;
            // The resource's type is first touched once the server is up (made in a lambda: Mono initializes a method's types when it compiles it).
            Func<ValdazaResource> newProg = () => new ValdazaResource(ValdazaResource.FACTORY, null) { ResourceType = "prog", Name = "orders", SiteName = session.CompileContext.SiteName };
            ValdazaResource prog = newProg();
            // The prog named "orders" goes into the site's resource cache, so the dispatch below
            // can reach this instance and the assertions can read its DataSource.
            session.CompileContext.ResourceManager.AddResourceToCache(prog);
            ValdazaInternalHttpConnector request = new ValdazaInternalHttpConnector("demo", "demo");
            // The service "orders.find" gets one parameter, city, whose value contains a single
            // quote.
            request.QueryStringValues = new NameValueCollection { { "__valdaza_service", "orders.find" }, { "city", "l'Haÿ" } };
            try
            {
                new ValdazaSubSessionJSONContext().DispatchRequestAction(session, request);
                // The quote is doubled inside single quotes ('l''Haÿ'), so the value stays one
                // string argument of orders.find.
                Assert.Equal("=orders.find('l''Haÿ')", prog.DataSource);
                // The second dispatch adds a "page" parameter and expects the same DataSource
                // text, with no extra argument.
                request.QueryStringValues.Add("page", "1");
                new ValdazaSubSessionJSONContext().DispatchRequestAction(session, request);
                Assert.Equal("=orders.find('l''Haÿ')", prog.DataSource);
            }
            finally
            {
                // Removing the cache entry and the session and turning NoEncode back off leaves
                // the shared server as the other tests expect it.
                session.CompileContext.ResourceManager.RemoveResourceFromCache(prog);
                server.RemoveSession("k3");
                server.NoEncode = false;
            }
        }

        [Fact]
        public void TheFakeConnectorKeepsMainAndSubRenderOutputInTwoFilesAndClosesBoth()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fake-connector-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            // IsDebugMode is saved before the connector is built and set back right after, so the
            // global flag is the same after construction as before it.
            bool debugMode = Valdaza.Kernel.Core.FileManager.FileManager.IsDebugMode;
            ValdazaFakeHttpConnector connector = new ValdazaFakeHttpConnector("v", "demo") { LocalSitePath = dir };
            Valdaza.Kernel.Core.FileManager.FileManager.IsDebugMode = debugMode;
            connector.Write("main");
            // Once SubRenderMode is on, output goes to a second file apart from the main render
            // output.
            connector.SubRenderMode = true;
            connector.Write("sub");
            connector.Close();

            // Sorting the file texts makes the check independent of the file names. Exactly two
            // files must exist, holding "main" and "sub".
            Assert.Equal(new[] { "main", "sub" }, Directory.GetFiles(dir).Select(File.ReadAllText).OrderBy(text => text));
            Directory.Delete(dir, true);
        }

        /// <summary>A page element whose title has a getter but no string setter.</summary>
        public sealed class TitledElement : VallaraSerializableObject
        {
            public sealed class Factory : VallaraSerializableObject.Factory
            {
                /// <summary>
                /// An expression-capable string property that is bound to "title". The element's
                /// Title has no setter it can use.
                /// </summary>
                public readonly VallaraValdazaProperty TitleProperty;

                public Factory() : base("PageEngineTestsTitledElement", typeof(TitledElement))
                {
                    TitleProperty = new VallaraValdazaProperty(this, "title", "title", VallaraString.DefaultDomain, ValdazaExpressionModeEnum.Maybe);
                }

                public override VallaraSerializableObject CreateObject(object parent) { return new TitledElement(this); }
            }

            /// <summary>
            /// The constructor is private, so Factory.CreateObject is the only way to make an
            /// element.
            /// </summary>
            private TitledElement(Factory factory) : base(factory, null) { }

            public string Title { get { return "t"; } }
        }

        [Fact]
        public void AnExpressionPropertyWithoutItsStringSetterFailsOnEverySet()
        {
            TitledElement.Factory factory = new TitledElement.Factory();
            VallaraSerializableObject element = factory.CreateObject(null);

            // A value starting with "=" is an expression. Setting it has to throw, and the second
            // set with another expression has to throw as well, not only the first.
            Assert.Throws<VallaraException>(() => factory.TitleProperty.SetInstanceValue(element, "=a"));
            Assert.Throws<VallaraException>(() => factory.TitleProperty.SetInstanceValue(element, "=b"));
        }

        /// <summary>
        /// Runs a call that blocks while a dialog is shown, such as a modal form. A WinForms timer
        /// ticks each 1000 ms on the UI message loop, which the dialog keeps pumping. On the first
        /// tick that finds an open form, the timer stops, reads that form's caption and closes the
        /// form, which lets show return. The result is the caption, or null if no form was ever
        /// seen.
        /// </summary>
        private static string _closeFirstFormWhileShowing(Action show)
        {
            string caption = null;
            Timer timer = new Timer { Interval = 1000 };
            timer.Tick += delegate
            {
                // Ticks that come before the dialog has appeared do nothing, and the timer keeps
                // running.
                if (Application.OpenForms.Count == 0) return;
                timer.Stop();
                caption = Application.OpenForms[0].Text;
                Application.OpenForms[0].Close();
            };
            timer.Start();
            show();
            timer.Dispose();
            return caption;
        }

        [Fact]
        public void AlertAndErrorDialogOpen()
        {
            // The first argument to Error becomes the dialog caption, which is "c" here.
            Assert.Equal("c", _closeFirstFormWhileShowing(() => VallaraAlert.Error("c", "m")));
            // Only a caption being found is checked, which shows that the exception dialog opened.
            Assert.NotNull(_closeFirstFormWhileShowing(() => VallaraErrorDialog.ShowException(new Exception("x"), "msg")));
        }
    }
}
