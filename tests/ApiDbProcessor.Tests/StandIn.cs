using System.Data.SqlClient;
using ApiDbProcessor;
using Xunit;

namespace ApiDbProcessor.Tests;

/// <summary>Starts the SQL Server stand-in once for the test run, on a fresh database made from src/Schema.sql.</summary>
public class StandIn
{
    public StandIn()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "src", "Schema.sql"))) dir = dir.Parent;
        SqlServerStandIn.Server.Start(Path.Combine(dir.FullName, "src", "Schema.sql"));
    }

    /// <summary>Runs a parameterised statement (@p0, @p1, …) on a SqlServerDataAccess's shared connection.</summary>
    public static int Add(string sql, params object[] values) => Run(sql, values, command => command.ExecuteNonQuery());

    /// <summary>The first column of the first row, read the same way.</summary>
    public static object Get(string sql, params object[] values) => Run(sql, values, command => command.ExecuteScalar());

    static T Run<T>(string sql, object[] values, Func<SqlCommand, T> execute)
    {
        var data = new SqlServerDataAccess();
        string sResult = "";
        data.OpenConnection(ref sResult);
        using var command = new SqlCommand(sql, data.connection);
        for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
        T result = execute(command);
        data.CloseConnection(ref sResult);
        return result;
    }
}

[CollectionDefinition("db")]
public class Db : ICollectionFixture<StandIn> { }
