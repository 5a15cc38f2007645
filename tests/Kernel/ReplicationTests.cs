/*
 * Tests two replication paths against MySQL databases. The first builds a small table in a source
 * database, empties the target, copies every table with DbRepDatabaseProcess while a handler
 * upper-cases Label values, then reads the target back. The second runs a replication transaction
 * inside an open transaction scope and checks that the sequence row still holds the Id the new
 * item received.
 */
using System.Collections.Generic;
using System.IO;
using Tools.DbReplication;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;
using Xunit;

namespace Backend.Tests.Kernel
{
    public class ReplicationTests
    {
        private class UpperLabels : IDbRepValueTransformationHandler
        {
            public void TransformValue(VallaraBaseObject.Factory factory, VallaraProperty property, ref object val)
            {
                // Only non-null Label values change: "cat" becomes "CAT", while the null label of
                // row 2 and every other column pass through.
                if (property.Name == "Label" && val != null) val = ((string)val).ToUpperInvariant();
            }
        }

        /// <summary>
        /// IsKilled is always false, so the run is never asked to stop, and each increment is
        /// counted.
        /// </summary>
        private class Launcher : PrinoraReplicationLauncher
        {
            public int ProcessedCount { get; private set; }
            public bool IsKilled { get { return false; } }
            public void IncrementProcessedCount() { ProcessedCount++; }
        }

        private static PrinoraSqlConnectionInfo _database(string name)
        {
            // Every database is reached on the same local MySQL server with the same account; only
            // the database name differs.
            return new PrinoraSqlConnectionInfo(PrinoraSqlDialect.FindByName("MySql"), "MySqlClient:Server=127.0.0.1;Port=3306;Database=" + name, "backend", "backend");
        }

        private static void _dropTables(PrinoraSqlConnectionInfo db)
        {
            // Drops every table the dialect lists, so the copy is compared against a target
            // holding nothing else.
            using (VallaraSqlConnection cnx = db.AllocDbConnection())
                foreach (string table in db.Dialect.GetTableNames(cnx))
                    cnx.ExecuteNonQuery("DROP TABLE " + db.Dialect.BracketName(table));
        }

        [Fact]
        public void EveryTableIsCopiedToTheOtherDatabaseThroughTheTransformation()
        {
            PrinoraSqlConnectionInfo source = _database("backend_test"), target = _database("backend_test_copy");
            _dropTables(target);
            using (VallaraSqlConnection cnx = source.AllocDbConnection())
            {
                cnx.ExecuteNonQuery("DROP TABLE IF EXISTS Animal");
                // Recreated on each run with one full row and one row whose nullable columns are
                // null, to show nulls survive the copy.
                cnx.ExecuteNonQuery("CREATE TABLE Animal (Id INT NOT NULL PRIMARY KEY, Label VARCHAR(40) NULL, Legs INT NOT NULL, Born DATETIME NULL)");
                cnx.ExecuteNonQuery("INSERT INTO Animal VALUES (1, 'cat', 4, '2020-05-17 10:30:00'), (2, NULL, 2, NULL)");
            }

            VallaraErrorContainer errors = new VallaraErrorContainer();
            new DbRepDatabaseProcess(source, target) { ValueTransformationHandler = new UpperLabels() }.Execute(errors);
            Assert.True(errors.IsAccepted(false), errors.GlobalMessage);

            List<string> rows = new List<string>();
            using (VallaraSqlConnection cnx = target.AllocDbConnection())
            using (VallaraSqlResultSet rs = cnx.ExecuteQuery("SELECT Id, Label, Legs, Born FROM Animal ORDER BY Id"))
                while (rs.MoveNext())
                    rows.Add(rs.GetInt(0) + " " + (rs.IsNull(1) ? "null" : rs.GetString(1)) + " " + rs.GetInt(2) + " " + (rs.IsNull(3) ? "null" : rs.GetDateTime(3).ToString("yyyy-MM-dd HH:mm")));
            // Nulls print as "null" and the timestamp is cut to minutes, so the expected strings
            // do not depend on how seconds are formatted.
            Assert.Equal(new[] { "1 CAT 4 2020-05-17 10:30", "2 null 2 null" }, rows);
        }

        [Fact]
        public void SequenceValueTakenBeforeAReplicationResetIsStillWritten()
        {
            PrinoraBaseMainManager mm = PersistenceTests.MainManager;
            Item.Factory f = TestWorld.Instance.ItemFactory;
            using (VallaraTransactionScope scope = new VallaraTransactionScope(mm))
            {
                Item item = (Item)f.NewInstance(mm);
                item.Init(mm.Cache, scope.Builder);
                scope.Builder.Add(item);
                // The replication input is given inline under a file name. The item added above
                // leaves Id at its default, so the assertion below expects the sequence's stored
                // value to equal the Id the item ends up with, even though the input ends with a
                // reset.
                new VallaraTransaction(mm.Cache, new Launcher(), f, new bool[1], "items.txt", new StringReader("<301><reset>"),
                    true, VallaraTimestamp.UtcNow, false).Execute();
                Assert.True(scope.Commit(new VallaraErrorContainer(), false));
                using (VallaraSqlConnection cnx = mm.Cache.AllocDbConnection())
                using (VallaraSqlResultSet rs = cnx.ExecuteQuery("SELECT Value FROM VallaraSequence WHERE Name = 'ItemId'"))
                {
                    Assert.True(rs.MoveNext());
                    Assert.Equal(item.Id, rs.GetLong(0));
                }
            }
        }
    }
}
