using System;
using System.Data;
using Microsoft.Data.Sqlite;
using Xunit;

public class SqlWrapperTests : IDisposable
{
    private readonly SqliteConnection _connection = new SqliteConnection("Data Source=:memory:");
    private readonly SqlWrapper _sql;

    public SqlWrapperTests()
    {
        _sql = new SqlWrapper(_connection);
        _sql.Open();
        _sql.Exec(Command("CREATE TABLE item (id INTEGER PRIMARY KEY, name TEXT)"));
        _sql.Exec(Command("INSERT INTO item (name) VALUES ('a'), ('b')"));
    }

    public void Dispose() => _sql.Close();

    private static IDbCommand Command(string text) => new SqliteCommand(text);

    private long Count() => _sql.Exec<long>(Command("SELECT COUNT(*) FROM item"));

    [Fact]
    public void QueriesMapEachRowAndScalarsReturnTheValue()
    {
        Assert.Equal(new[] { "a", "b" }, _sql.Exec<string>(Command("SELECT name FROM item ORDER BY id"), SqlWrapper.GetString));
        Assert.Equal(2L, Count());

        var seen = 0;
        _sql.Exec(Command("SELECT id FROM item"), r => ++seen);
        Assert.Equal(2, seen);
    }

    [Fact]
    public void AQueryWithoutRowsGivesTheNoResultValue()
    {
        var empty = Command("SELECT id FROM item WHERE name = 'z'");
        Assert.Equal(new long[] { -1 }, _sql.Exec<long>(empty, SqlWrapper.GetInt64, () => -1L));
        Assert.Empty(_sql.Exec<long>(Command("SELECT id FROM item WHERE name = 'z'"), SqlWrapper.GetInt64));
    }

    [Fact]
    public void CommandsJoinTheOpenTransaction()
    {
        using (var transaction = _sql.BeginTransaction())
        {
            _sql.Exec(Command("INSERT INTO item (name) VALUES ('c')"));
            transaction.Commit();
        }
        Assert.Equal(3L, Count());

        using (_sql.BeginTransaction(IsolationLevel.Serializable))
            _sql.Exec(Command("DELETE FROM item"));
        Assert.Equal(3L, Count());
    }
}
