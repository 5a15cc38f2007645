/*
 * Covers three shell pieces: the loader creating extension types from the install folder, a grid
 * data source built over a plain list, and sorting of tree nodes. PersonSource keys Person objects
 * by their Id and adds a computed Label column. Grid rows fetched by key read and write their
 * Person through the column descriptors, so a value set on one column shows up in both the object
 * and the computed column. Removing a row raises ListChanged and drops the row from key lookup.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Backend.Tests.Plugins;
using Eai.Shell.Kernel;
using Eai.Shell.Winform;
using Valdera.Desktop.Forms;
using Xunit;

namespace Backend.Tests.Shell
{
    /// <summary>
    /// Extension type the loader is asked to create; the test expects exactly one instance, built
    /// with the loader it was created from.
    /// </summary>
    public class TestExt : EaiExtension
    {
        public TestExt(EaiLoader loader) : base(loader) { }
    }

    public class Person
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class PersonSource : EaiGridDataSource
    {
        private readonly List<Person> _people;

        /// <summary>
        /// The null second argument is passed through to the base unchanged.
        /// </summary>
        public PersonSource(List<Person> people) : base(typeof(Person), null)
        {
            _people = people;
            // Computed on each read from the row's current object and its first key value, so Ann
            // with Id "1" gives "Ann #1", and after a rename "Anna #1".
            AddComputedField("Label", typeof(string), (row, name) => ((Person)row.UnderlyingObject).Name + " #" + row.Key[0]);
            SetDataSource(people);
        }

        /// <summary>
        /// Id is the only index, so a row key is a one-element array holding the Id string.
        /// </summary>
        public override string[] GetIndexNames() { return new[] { "Id" }; }
        /// <summary>
        /// Compares key[0] to each Id; List.Find returns null when none matches.
        /// </summary>
        public override object FindObject(object[] key) { return _people.Find(p => p.Id == (string)key[0]); }
        /// <summary>
        /// Person has no nested lists, so no property yields a sub-list.
        /// </summary>
        public override EaiGridDataSource CreateSubList(EaiGridRow row, PropertyInfo pi) { return null; }
    }

    public class ShellTests
    {
        [Fact]
        public void LoaderCreatesTheExtensionsOfTheInstallFolder()
        {
            EaiLoader loader = new EaiLoader(PluginsTests.InstallFolder);
            ICollection extensions = loader.LoadExtensions(typeof(TestExt));
            TestExt extension = Assert.IsType<TestExt>(Assert.Single(extensions));
            Assert.Same(loader, extension.Loader);
        }

        [Fact]
        public void GridRowsReadAndWriteTheirObjectThroughTheColumns()
        {
            Person ann = new Person { Id = "1", Name = "Ann" };
            PersonSource source = new PersonSource(new List<Person> { ann, new Person { Id = "2", Name = "Bob" } });
            // Looks the row up by its Id key, not by its position in the list.
            EaiGridRow row = source.GetGridRow(new object[] { "1" });
            PropertyDescriptorCollection columns = source.GetItemProperties(null);

            Assert.Equal("Ann", columns["Name"].GetValue(row));
            // The write goes through to the Person object itself, which the next two asserts
            // check.
            columns["Name"].SetValue(row, "Anna");
            Assert.Equal("Anna", ann.Name);
            Assert.Equal("Anna #1", columns["Label"].GetValue(row));
            Assert.True(columns["Label"].IsReadOnly);
        }

        [Fact]
        public void RemovingARowByItsIndexTellsTheGridOnce()
        {
            PersonSource source = new PersonSource(new List<Person> { new Person { Id = "1", Name = "Ann" }, new Person { Id = "2", Name = "Bob" } });
            List<string> changes = new List<string>();
            source.ListChanged += (s, e) => changes.Add(e.ListChangedType + " " + e.NewIndex);

            // Removing the first position must raise exactly one ItemDeleted event at index 0, and
            // key "1" must no longer resolve while key "2" still does.
            source.RemoveAt(0);

            Assert.Equal(new[] { "ItemDeleted 0" }, changes);
            Assert.Null(source.GetGridRow(new object[] { "1" }));
            Assert.Equal("Bob", ((Person)source.GetGridRow(new object[] { "2" }).UnderlyingObject).Name);
        }

        [Fact]
        public void TreeNodesWithoutAComparerAreSortedByTheirTextAtEachLevel()
        {
            TreeNode root = new TreeNode("root", new[] { new TreeNode("b", new[] { new TreeNode("z"), new TreeNode("y") }), new TreeNode("a") });

            // Nodes are built out of order at both levels; after the call, the test checks the
            // order of the root's children and of b's children.
            VallaraTreeViewHelper.SortTreeNodeCollection(root.Nodes, true);

            Assert.Equal(new[] { "a", "b" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(new[] { "y", "z" }, root.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
        }
    }
}
