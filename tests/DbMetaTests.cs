/*
 * Integration tests of MetaData against the MySQL and PostgreSQL servers and a SQLite file. xUnit
 * builds DbMetaFixture once before the class's tests. Through Load and a raw UniCommand, it drops
 * and recreates two tables and a view on both servers, so each run starts from the same schema.
 * The tests check table names and their order, key, required, unique, default and type flags,
 * MySQL enum tag values, a custom view over a join, the database list, a failed login and a SQLite
 * file whose schema the test creates.
 */
using System;
using System.IO;
using System.Linq;
using Devart.Data.Universal;
using DORLERO;
using Xunit;

// Database metadata through MetaData, as AGPDatabase.LoadewDb/LoadewCustomView and AGP.LoadDatabaseNames call it.
// Needs tests/db-setup.sh (MariaDB and PostgreSQL on loopback, user agp/agp, database agp_test).
public class DbMetaFixture
{
    public DbMetaFixture()
    {
        // The view is dropped first because PostgreSQL refuses to drop a table that a view depends
        // on unless CASCADE is given.
        Exec("MySQL", "DROP VIEW IF EXISTS agp_v; DROP TABLE IF EXISTS agp_b, agp_a; " +
            "CREATE TABLE agp_a (id INT AUTO_INCREMENT PRIMARY KEY, code VARCHAR(20) NOT NULL UNIQUE, qty INT NULL DEFAULT 5, note TEXT, born DATE, kind ENUM('x','y') NOT NULL DEFAULT 'x'); " +
            "CREATE TABLE agp_b (id INT AUTO_INCREMENT PRIMARY KEY, a_id INT NOT NULL, label VARCHAR(50)); " +
            "CREATE VIEW agp_v AS SELECT id, code FROM agp_a");
        // The same schema, but with SERIAL for auto increment and no enum column, which is why the
        // kind checks run only for MySQL.
        Exec("PostgreSQL", "DROP VIEW IF EXISTS agp_v; DROP TABLE IF EXISTS agp_b, agp_a; " +
            "CREATE TABLE agp_a (id SERIAL PRIMARY KEY, code VARCHAR(20) NOT NULL UNIQUE, qty INT NULL DEFAULT 5, note TEXT, born DATE); " +
            "CREATE TABLE agp_b (id SERIAL PRIMARY KEY, a_id INT NOT NULL, label VARCHAR(50)); " +
            "CREATE VIEW agp_v AS SELECT id, code FROM agp_a");
    }
    static void Exec(string server, string sql)
    {
        var db = DbMetaTests.Load(server);
        // Fails the fixture before any SQL runs when the load reported an error.
        Assert.Equal("", db.Error);
        new UniCommand(sql, db.Connection).ExecuteNonQuery();
        db.Dispose();
    }
}

public class DbMetaTests : IClassFixture<DbMetaFixture>
{
    /// <summary>
    /// q2 is a computed expression and b.label comes from the joined table, so the view mixes two
    /// tables and one field that is not a stored column.
    /// </summary>
    public const string CustomSql = "SELECT a.code, a.born, b.label, a.qty * 2 AS q2 FROM agp_a a JOIN agp_b b ON b.a_id = a.id";

    public static MetaData Load(string server, string db = "agp_test", string password = "agp")
    {
        var meta = new MetaData();
        meta.ServerType = server;
        // Only the server type picks the port: 3306 for MySQL and 5432 for anything else.
        meta.LoadDb("127.0.0.1", db, "agp", password, server == "MySQL" ? 3306 : 5432, "DIRECT", "", "", '\0', "");
        return meta;
    }
    static SqlField Field(SqlTable t, string name) => t.Fields.Single(f => f.Name == name);

    [Theory]
    [InlineData("MySQL")]
    [InlineData("PostgreSQL")]
    public void LoadsTablesFieldsAndCustomView(string server)
    {
        var db = Load(server);
        Assert.Equal("", db.Error);
        // Names come comma-joined in this order, so TableType(2) refers to the view agp_v.
        Assert.Equal("agp_a,agp_b,agp_v", db.TableNames);
        Assert.Equal("VIEW", db.TableType(2));
        var a = db.GetTable("agp_a");
        Assert.Equal("id", a.PKField);
        var id = Field(a, "id");
        Assert.True(id.IsPrimaryKey && id.AutoIncrement && id.Required && id.ReadOnly);
        Assert.Equal((int)OleDbType.Integer, id.AdoDataType);
        var code = Field(a, "code");
        Assert.True(code.Unique && code.Required && !code.IsPrimaryKey && !code.ReadOnly);
        Assert.Equal(20, code.Size);
        var qty = Field(a, "qty");
        Assert.True(!qty.Required && qty.Default == "5" && !qty.Unique);
        // TEXT is expected as VarChar on MySQL but as LongVarChar on PostgreSQL.
        Assert.Equal(server == "MySQL" ? (int)OleDbType.VarChar : (int)OleDbType.LongVarChar, Field(a, "note").AdoDataType);
        Assert.Equal((int)OleDbType.DBDate, Field(a, "born").AdoDataType);
        if (server == "MySQL") {
            var kind = Field(a, "kind");
            Assert.True(kind.IsEnum && kind.NativeDataType == (int)MySqlDbType.Enum);
            // Each enum value becomes a quoted value,label pair, and the pairs are joined with |,
            // so ENUM('x','y') gives "x","x"|"y","y".
            Assert.Equal("\"x\",\"x\"|\"y\",\"y\"", kind.TagValues);
        }
        var view = db.GetView("custom", CustomSql);
        Assert.Equal("", db.Error);
        Assert.Equal(DbConnection.TABLE_TYPE_CUSTOM_VIEW, view.Type);
        Assert.Equal(new[] { "code", "born", "label", "q2" }, view.Fields.Select(f => f.Name));
        Assert.Equal((int)OleDbType.DBDate, Field(view, "born").AdoDataType);
        Assert.True(Field(view, "q2").ReadOnly);
        db.UnLoadDb();
        db.Dispose();
        // Loads with an empty database name, and the list that results must still include
        // agp_test.
        var names = Load(server, "");
        Assert.Contains("agp_test", names.DatabaseNames.Split(','));
        names.Dispose();
    }

    [Theory]
    [InlineData("MySQL")]
    [InlineData("PostgreSQL")]
    public void WrongPasswordSetsErrorAndLoadsNoTable(string server)
    {
        var db = Load(server, password: "wrong");
        Assert.NotEqual("", db.Error);
        Assert.Equal(0, db.TableCount());
    }

    [Fact]
    public void SqliteFile()
    {
        var file = Path.Combine(Path.GetTempPath(), "agp-dbmeta.db");
        // File.Delete does nothing when the file is missing, so any file left by an earlier run is
        // removed before the load.
        File.Delete(file);
        var db = new MetaData();
        db.ServerType = "SQLite";
        db.LoadDb(file, "", "", "", 0, "DIRECT");
        Assert.Equal("", db.Error);
        new UniCommand("CREATE TABLE t (id INTEGER PRIMARY KEY, code VARCHAR(20) NOT NULL UNIQUE, qty INTEGER DEFAULT 5, born DATE); " +
            "CREATE TABLE u (id INTEGER PRIMARY KEY, t_id INTEGER, label TEXT); CREATE VIEW v AS SELECT id FROM t", db.Connection).ExecuteNonQuery();
        // Loads a second time so the metadata picks up the tables just created; the first load saw
        // an empty database.
        db.LoadDb(file, "", "", "", 0, "DIRECT");
        Assert.Equal("t,u,v", db.TableNames);
        var t = db.GetTable("t");
        Assert.True(Field(t, "id").IsPrimaryKey); // no AUTOINCREMENT table: sqlite_sequence is missing
        Assert.True(Field(t, "code").Unique && Field(t, "code").Required);
        Assert.Equal("5", Field(t, "qty").Default);
        var view = db.GetView("custom", "SELECT t.code, u.label FROM t JOIN u ON u.t_id = t.id");
        Assert.Equal(new[] { "code", "label" }, view.Fields.Select(f => f.Name));
        db.Dispose();
    }
}
