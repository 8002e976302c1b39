// The SQL Server stand-in: serves a fresh SQLite database, made from a T-SQL schema script, over TDS.
// Start: dotnet run --project stubs/SqlServer -- src/Schema.sql [port, 1433 unless given]
int port = args.Length > 1 ? int.Parse(args[1]) : 1433;
SqlServerStandIn.Server.Start(args[0], port);
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
Thread.Sleep(Timeout.Infinite);
