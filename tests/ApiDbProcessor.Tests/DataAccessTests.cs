/*
 * Exercises SqlServerDataAccess directly, and through AppUserLogin's credential check:
 * affected-row counts and the -100 failure code from non-queries, a DataTable or null from
 * queries, the open, close and reset cycle of the shared connection, and a statement run inside a
 * transaction the caller began. Each test seeds rows through StandIn, then checks both the return
 * value and the text written into the ref result string. One case sets a second instance's private
 * connectionString through reflection so that it points at an unreachable server, which exercises
 * the failure path of opening.
 */
using System.Data;
using System.Reflection;
using ApiDbProcessor;
using ApiDbProcessor.Model;
using Xunit;

namespace ApiDbProcessor.Tests;

/// <summary>
/// Sharing the "db" collection with the other test classes keeps xUnit from running them in
/// parallel, since all of them write to the same tables.
/// </summary>
[Collection("db")]
public class DataAccessTests
{
    [Fact]
    public void NonQueryCountsRowsAndReportsErrors()
    {
        var data = new SqlServerDataAccess();
        string sResult = "";
        // The return value is the affected-row count. A fresh insert gives 1, and an update whose
        // WHERE matches nothing gives 0 (ID 91 is never inserted), so 0 is not an error here.
        Assert.Equal(1, data.SqlNonQueryExecutor("INSERT INTO Tbl_VehicleTypes (ID, Vehicles_Type) VALUES (90, 'Van')", ref sResult));
        Assert.Equal(0, data.SqlNonQueryExecutor("UPDATE Tbl_VehicleTypes SET Vehicles_Type = 'Bus' WHERE ID = 91", ref sResult));

        // -100 marks a failure, and the result string then carries both the failing statement text
        // and the database's message.
        Assert.Equal(-100, data.SqlNonQueryExecutor("UPDATE No_Such_Table SET x = 1", ref sResult));
        Assert.Contains("UPDATE No_Such_Table SET x = 1", sResult);
        Assert.Contains("no such table", sResult);

        // No server listens on port 1: the failed open is an error too, and says why.
        var down = new SqlServerDataAccess();
        // Reflection swaps the private connectionString, so this lookup depends on that field
        // name. Port 1 with a one-second timeout makes the open fail quickly instead of hanging.
        typeof(SqlServerDataAccess).GetField("connectionString", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(down, "Data Source=127.0.0.1,1;Connect Timeout=1");
        // Cleared so that any text seen below comes only from this call's failed open.
        sResult = "";
        Assert.Equal(-100, down.SqlNonQueryExecutor("UPDATE Tbl_VehicleTypes SET Vehicles_Type = 'Bus'", ref sResult));
        Assert.NotEqual("", sResult);
    }

    [Fact]
    public void QueryGivesRowsAndNullOnError()
    {
        StandIn.Add("INSERT INTO Tbl_VehicleTypes (ID, Vehicles_Type) VALUES (@p0, @p1)", 92, "Truck");
        var data = new SqlServerDataAccess();
        string sResult = "";
        // Row 92 was inserted with typed parameters, so the query hands back ID as an int column,
        // not as text.
        DataTable table = data.SqlQueryExecutor("SELECT ID, Vehicles_Type FROM Tbl_VehicleTypes WHERE ID = 92", ref sResult);
        Assert.Equal("Truck", Assert.Single(table.Rows.Cast<DataRow>())["Vehicles_Type"]);
        Assert.Equal(typeof(int), table.Columns["ID"].DataType);

        // On error this method returns null rather than an empty table, and the message lands in
        // sResult.
        Assert.Null(data.SqlQueryExecutor("SELECT Nope FROM Tbl_VehicleTypes", ref sResult));
        Assert.Contains("no such column", sResult);
    }

    [Fact]
    public void SharedConnectionOpensClosesAndResets()
    {
        var data = new SqlServerDataAccess();
        string sResult = "";
        // Both calls act on the public connection field, which the test reads after each one to
        // confirm its state.
        Assert.True(data.OpenConnection(ref sResult));
        Assert.Equal(ConnectionState.Open, data.connection.State);
        Assert.True(data.CloseConnection(ref sResult));
        Assert.Equal(ConnectionState.Closed, data.connection.State);
        // ResetConnection leaves the connection open even after an explicit close; its string
        // argument has no visible effect here.
        Assert.True(data.ResetConnection("any"));
        Assert.Equal(ConnectionState.Open, data.connection.State);
        data.CloseConnection(ref sResult);
    }

    [Fact]
    public void StatementInTheCallersTransactionCommitsOrRollsBack()
    {
        StandIn.Add("INSERT INTO Tbl_VehicleTypes (ID, Vehicles_Type) VALUES (@p0, @p1)", 93, "Car");
        var data = new SqlServerDataAccess();
        string sResult = "";
        data.OpenConnection(ref sResult);
        var transaction = data.connection.BeginTransaction();
        // This overload returns a bool and takes the transaction by ref. After success, StandIn's
        // separate read sees "Cab", so the change is visible outside the caller's transaction.
        Assert.True(data.SqlNonQueryExecutor("UPDATE Tbl_VehicleTypes SET Vehicles_Type = 'Cab' WHERE ID = 93", ref transaction, ref sResult));
        Assert.Equal("Cab", StandIn.Get("SELECT Vehicles_Type FROM Tbl_VehicleTypes WHERE ID = 93"));

        data.OpenConnection(ref sResult);
        transaction = data.connection.BeginTransaction();
        // Unlike the count-returning overload, zero affected rows is reported as false here, with
        // this exact message including its trailing space.
        Assert.False(data.SqlNonQueryExecutor("UPDATE Tbl_VehicleTypes SET Vehicles_Type = 'Cab' WHERE ID = 94", ref transaction, ref sResult));
        Assert.Equal("No record affected. ", sResult);
    }

    [Fact]
    public void LoginCheckFillsTheUserOrRefusesAWrongPassword()
    {
        StandIn.Add("INSERT INTO Tbl_HR (User_ID, UserLoginID, Password, User_Name, Mobil_No, Status) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
            11, "anna@lot.example", "secret", "Anna", "5550101", true);
        var user = new AppUserLogin { emailID = "anna@lot.example", password = "secret" };
        string error = "";
        // A matching email and password returns true and fills the name, mobile number and ID onto
        // the user, the ID as text.
        Assert.True(user.checkAppUserIsValidLoginCredentials(ref error));
        Assert.Equal(("Anna", "anna@lot.example", "5550101", "11"), (user.userName, user.emailID, user.mobileNo, user.idCustomer));

        // The same email with a wrong password is refused.
        Assert.False(new AppUserLogin { emailID = "anna@lot.example", password = "wrong" }.checkAppUserIsValidLoginCredentials(ref error));
    }
}
