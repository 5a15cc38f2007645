/*
 * Declares a test world with one persistent class, Item, its main manager and a Catalog that pages
 * over all items, plus a cache container that opens that world on the database named in the
 * settings, then runs database tests through it. The world and the container are static
 * singletons, so every test shares one Item table and one cache: the first test empties the table,
 * and the others insert their rows only when a key lookup finds none. _commit wraps a change in a
 * transaction scope and asserts the commit, and _stored reads the table back for comparison.
 */
using System;
using System.Collections.Generic;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Xunit;

namespace Backend.Tests.Kernel
{
    /// <summary>A world of one class, Item (Id, Name, Id from a sequence when left 0), cached in the MariaDB database that the settings name.</summary>
    public sealed class TestWorld : VallaraBaseWorld
    {
        /// <summary>
        /// Built once when the type is first used; the private constructor keeps it the only
        /// instance the cache container returns.
        /// </summary>
        public static readonly TestWorld Instance = new TestWorld();
        public readonly Item.Factory ItemFactory;
        public readonly Catalog.Factory CatalogFactory;
        private readonly Manager.Factory _root;

        private TestWorld() : base("Test", "1.0")
        {
            _root = new Manager.Factory(this);
            ItemFactory = new Item.Factory(this);
            CatalogFactory = new Catalog.Factory(this);
            // The sequence manager is created only after Item's factory has declared its ItemId
            // sequence, and the definition is ended last.
            CreateSequenceManagerFactory();
            EndWorldDefinition();
        }

        protected override PrinoraBaseMainManager.Factory RootFactory { get { return _root; } }
    }

    [Serializable]
    public sealed class Manager : PrinoraBaseMainManager
    {
        [Serializable]
        public sealed class Factory : PrinoraBaseMainManager.Factory
        {
            internal Factory(VallaraBaseWorld world) : base(world, typeof(Manager), "TestManager") { }
            public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new Manager(this, mainMng); }
        }

        private Manager(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
    }

    [Serializable]
    public sealed class Item : VallaraBaseObject
    {
        [Serializable]
        public sealed class Factory : VallaraBaseObject.Factory
        {
            public readonly VallaraProperty IdProperty, NameProperty;

            internal Factory(VallaraBaseWorld world) : base(world, typeof(Item), "Item")
            {
                IdProperty = new VallaraProperty(this, "Id", VallaraInteger.Int32Domain, VallaraProperty.Flags.Mandatory);
                NameProperty = new VallaraProperty(this, "Name", VallaraString.Domain.Make(50));
                MakePrimaryKey("IdxPrimaryKey", IdProperty);
                AddSequence("ItemId", IdProperty);
            }

            public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new Item(this, mainMng); }
        }

        private Item(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }
        /// <summary>
        /// Casts the object's factory back to Item.Factory to reach the property handles the
        /// accessors below read and write.
        /// </summary>
        private Factory _f { get { return (Factory)GetFactory(); } }

        public int Id { get { return IntPropertyValue(_f.IdProperty); } set { SetIntPropertyValue(_f.IdProperty, value); } }
        public string Name { get { return StringPropertyValue(_f.NameProperty); } set { SetStringPropertyValue(_f.NameProperty, value); } }
    }

    /// <summary>The manager of the items, with their collection sorted by Id.</summary>
    [Serializable]
    public sealed class Catalog : VallaraManagerObject
    {
        [Serializable]
        public sealed class Factory : VallaraManagerObject.Factory
        {
            public readonly VallaraProperty ItemsProperty;

            internal Factory(VallaraBaseWorld world) : base(world, typeof(Catalog), "Catalog")
            {
                ItemsProperty = new VallaraProperty(this, "items", VallaraCollection.DefaultDomain, "Item.IdxPrimaryKey(*)");
            }

            public override VallaraBaseObject NewInstance(VallaraMainManager mainMng) { return new Catalog(this, mainMng); }
        }

        private Catalog(Factory factory, VallaraMainManager mainMng) : base(factory, mainMng) { }

        public VallaraCollection Items(int maximumRows, int startRowIndex)
        {
            // Reads every Item through the items property sorted by Id, skipping startRowIndex
            // rows and keeping at most maximumRows; the tests pass -1 for both where they want the
            // whole list, and (2, 1) for the second and third items.
            return GetAllInstances(((Factory)GetFactory()).ItemsProperty, null, null, "Id", maximumRows, startRowIndex);
        }
    }

    /// <summary>The cache of the test world, opened as the program opens its own (settings Cache.*).</summary>
    public sealed class TestCacheContainer : PrinoraCacheContainer
    {
        public static readonly TestCacheContainer Container = new TestCacheContainer();
        public override VallaraBaseWorld GetWorld() { return TestWorld.Instance; }
        public override PrinoraSqlDialect GetDialect() { return GetDialect(VallaraCache.DatabaseDialect); }
    }

    public class PersistenceTests
    {
        internal static PrinoraBaseMainManager MainManager
        {
            get { return (PrinoraBaseMainManager)TestCacheContainer.Container.BaseMainManager; }
        }

        private static void _commit(Action<VallaraTransactionScope> change)
        {
            // The scope is disposed when the block ends whether the commit succeeds or the
            // assertion throws; a false commit fails the test with the errors' global message.
            using (VallaraTransactionScope scope = new VallaraTransactionScope(MainManager))
            {
                change(scope);
                VallaraErrorContainer errors = new VallaraErrorContainer();
                Assert.True(scope.Commit(errors, false), errors.GlobalMessage);
            }
        }

        /// <summary>The rows of the Item table, read back as objects, "Id Name" sorted.</summary>
        private static string[] _stored()
        {
            VallaraCache cache = MainManager.Cache;
            List<string> rows = new List<string>();
            using (VallaraSqlConnection cnx = cache.AllocDbConnection())
                foreach (Item item in cnx.QueryVector(cache, TestWorld.Instance.ItemFactory, null))
                    rows.Add(item.Id + " " + item.Name);
            // Sorted so the comparison does not depend on the order the database returns rows in;
            // "5 first" sorts before "6 second".
            rows.Sort();
            return rows.ToArray();
        }

        [Fact]
        public void ItemsAreStoredReadChangedAndDeletedInTransactionScopes()
        {
            PrinoraBaseMainManager mm = MainManager;
            Item.Factory f = TestWorld.Instance.ItemFactory;
            // Empties the Item table with raw SQL so the inserts below start from no rows; the
            // dialect brackets the table name, as in the backquoted names of the MySQL query test.
            using (VallaraSqlConnection cnx = mm.Cache.AllocDbConnection())
                cnx.ExecuteNonQuery("DELETE FROM " + cnx.Dialect.BracketName(f.TableName));

            _commit(scope =>
            {
                foreach (string name in new[] { "first", "second" })
                {
                    Item item = (Item)f.NewInstance(mm);
                    // Each new object is initialized on the cache and added to the scope's builder
                    // before its properties are set, the order every insert in this file follows.
                    item.Init(mm.Cache, scope.Builder);
                    scope.Builder.Add(item);
                    // Ids are the name lengths: "first" gives 5 and "second" gives 6, the keys the
                    // later steps look up.
                    item.Id = name.Length;
                    item.Name = name;
                }
            });
            Assert.Equal(new[] { "5 first", "6 second" }, _stored());

            // EvalObject finds the stored Item by key 5; changing its Name inside the scope turns
            // into an update at commit.
            _commit(scope => ((Item)f.PrimaryKey.EvalObject(mm, 5)).Name = "changed");
            Assert.Equal(new[] { "5 changed", "6 second" }, _stored());

            _commit(scope => ((Item)f.PrimaryKey.EvalObject(mm, 6)).Delete());
            // Once the delete is committed, the key lookup for 6 finds nothing.
            Assert.Null(f.PrimaryKey.EvalObject(mm, 6));
            Assert.Equal(new[] { "5 changed" }, _stored());
        }

        [Fact]
        public void CacheQueryPagedPastItsLastRowGivesAnEmptyPage()
        {
            PrinoraBaseMainManager mm = MainManager;
            Item.Factory f = TestWorld.Instance.ItemFactory;
            _commit(scope =>
            {
                // Skips the insert when key 101 is already there, since earlier runs or tests may
                // have left it.
                if (f.PrimaryKey.EvalObject(mm, 101) != null) return;
                Item item = (Item)f.NewInstance(mm);
                item.Init(mm.Cache, scope.Builder);
                scope.Builder.Add(item);
                item.Id = 101;
                item.Name = "paged";
            });
            // A factory rather than one shared context, so each assertion builds its own cache
            // query over Item instead of stacking settings on an earlier one.
            Func<PrinoraQueryContext> query = () => mm.CreateQueryContext().SetMainFactory(f).SetQueryTarget(PrinoraQueryContext.QueryTargetEnum.Cache);
            Assert.NotEmpty(query().Query());
            // Both empty-page checks hold only while the cache has too few items to reach start
            // position 50.
            Assert.Empty(query().SetStartResultPos(50).SetMaxResultCount(5).Query());
            Assert.Empty(query().SetStartResultPos(50).Query());
            mm.Cache.TryToInvalidate();
        }

        [Fact]
        public void CollectionQueryReturnsTheRequestedPage()
        {
            PrinoraBaseMainManager mm = MainManager;
            Item.Factory f = TestWorld.Instance.ItemFactory;
            _commit(scope =>
            {
                // Inserts only the ids not found yet, so repeated runs add nothing twice; Name is
                // left unset.
                foreach (int id in new[] { 111, 112, 113 })
                    if (f.PrimaryKey.EvalObject(mm, id) == null)
                    {
                        Item item = (Item)f.NewInstance(mm);
                        item.Init(mm.Cache, scope.Builder);
                        scope.Builder.Add(item);
                        item.Id = id;
                    }
            });
            Catalog catalog = (Catalog)TestWorld.Instance.CatalogFactory.NewInstance(mm);
            // All items sorted by Id, and a page of 2 rows starting at index 1; with at least the
            // three ids above present, the page's first item is the second of the full list.
            VallaraCollection all = catalog.Items(-1, -1), page = catalog.Items(2, 1);
            Assert.Equal(2, page.Count);
            Assert.Equal(((Item)all[1]).Id, ((Item)page[0]).Id);
        }

        [Fact]
        public void SelectWithAConditionIsWrittenInTheMySqlForm()
        {
            Item.Factory f = TestWorld.Instance.ItemFactory;
            PrinoraQueryContext query = MainManager.CreateQueryContext().SetMainFactory(f).SetSqlWhereClause("`Name` = 'b'").SetMaxResultCount(5);
            // The where clause is copied as given, names are backquoted, and the maximum count
            // becomes a LIMIT clause.
            Assert.Equal("SELECT `Id`,`Name` FROM `Item` WHERE `Name` = 'b' LIMIT 5", f.SqlGetQueryString(query));
        }

        [Fact]
        public void BytesGoIntoAnOracleParameterAsTheyAre()
        {
            // The Oracle driver plug-in is not here: the dialect is taken without its constructor's check for it.
            VallaraOracleDialect dialect = (VallaraOracleDialect)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(VallaraOracleDialect));
            // Any IDbDataParameter serves here; a SqlParameter is used only as a holder for the
            // value.
            System.Data.IDbDataParameter parameter = new System.Data.SqlClient.SqlParameter();
            dialect.FillBytesParameter(parameter);
            dialect.PutBytes(new byte[] { 1, 0xAB }, parameter);
            Assert.Equal(new byte[] { 1, 0xAB }, parameter.Value as byte[]);
        }

        [Fact]
        public void ConcatenationTranslatedToSqlJoinsTheTextsInTheDatabase()
        {
            PrinoraQueryContext query = MainManager.CreateQueryContext().SetMainFactory(TestWorld.Instance.ItemFactory);
            // The two constants are joined by the concatenation operator and turned into SQL by an
            // evaluator built for the Item query; the SELECT has no FROM, so the database alone
            // computes the result.
            VallaraExpression concat = new VallaraBinaryExpression(VallaraOperator.ConcatOperator,
                new VallaraConstantExpression(VallaraString.DefaultDomain, "ab"), new VallaraConstantExpression(VallaraString.DefaultDomain, "cd"));
            using (VallaraSqlConnection cnx = MainManager.Cache.AllocDbConnection())
            using (VallaraSqlResultSet rs = cnx.ExecuteQuery("SELECT " + concat.ToSql(PrinoraSqlEvaluator.Create(query))))
            {
                Assert.True(rs.MoveNext());
                // Convert.ToString accepts whatever type the driver returns for the text: "ab" and
                // "cd" give "abcd".
                Assert.Equal("abcd", Convert.ToString(rs.GetValue(0)));
            }
        }
    }
}
