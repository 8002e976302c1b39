/*
 * Wraps SQL Server access in two styles: a public shared connection, made in the constructor and
 * driven by OpenConnection, CloseConnection and ResetConnection, and executors that each build a
 * fresh connection from the connection string. The transactional executor is serialized across all
 * instances by a static mutex; it commits when rows change and rolls back otherwise. The
 * parameterized executors add values through AddParameters and return a row count or a filled
 * DataTable. SQL errors come back as a status value plus a message in the ref sResult string
 * instead of as exceptions.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace ApiDbProcessor
{
    public class SqlServerDataAccess
    {

        #region

        /// <summary>
        /// AssignConnection gives this string to every connection it makes; Integrated
        /// Security=False means the SQL login named here is used, not Windows authentication.
        /// </summary>
        private string connectionString = "Data Source=127.0.0.1 ;Initial Catalog=sample_db; User Id=sample_user; Password=<password>;Integrated Security=False;";
        /// <summary>
        /// Static, so one mutex is shared by every instance and thread; only the transactional
        /// SqlNonQueryExecutor waits on it.
        /// </summary>
        private static Mutex mutexExecute = new Mutex();
        /// <summary>
        /// Only the Open, Close and Reset methods use this field; the executors never touch it.
        /// </summary>
        public SqlConnection connection = new SqlConnection();
        #endregion

        public SqlServerDataAccess()
        {
            string sResult = "";
            // The out argument is the field itself, so the field gets a fresh, unopened
            // connection; the status and message are discarded.
            AssignConnection(out connection, ref sResult);
        }

        #region SQL Datatypes

        public const short SQL_READER = 1;
        public const short SQL_DATASET = 2;
        public const short SQL_SCALLER = 3;

        /// <summary>
        /// Returns true only when the connection was Closed and is Open afterwards; an already open
        /// connection gives false without any work.
        /// </summary>
        public bool OpenConnection(ref string sResult)
        {
            bool bStatus = false;

            try
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                    if (connection.State == ConnectionState.Open)
                    {
                        bStatus = true;
                    }
                }
            }
            catch (SqlException ex)
            {
                // Keeps at most 100 characters: a 250-character message is cut to its first 100.
                sResult = ex.Message.Length > 100 ? ex.Message.Substring(0, 100) : ex.Message;
            }
            return bStatus;
        }
        /// <summary>
        /// The out parameter hides the field; only the constructor passes the field in. Setting
        /// ConnectionString does not open anything.
        /// </summary>
        public bool AssignConnection(out SqlConnection connection, ref string sResult)
        {
            bool bStatus = false;
            connection = new SqlConnection();
            try
            {
                connection.ConnectionString = connectionString;
                bStatus = true;
            }
            catch (SqlException ex)
            {
                sResult = ex.Message.Length > 100 ? ex.Message.Substring(0, 100) : ex.Message;
            }
            return bStatus;
        }
        public bool CloseConnection(ref string sResult)
        {
            bool bStatus = false;
            try
            {
                // A null field counts as already closed.
                if (connection == null)
                {
                    return true;
                }
                // An already closed connection skips this block and returns false.
                if (connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                    if (connection.State == ConnectionState.Closed)
                    {
                        bStatus = true;
                    }
                }
            }
            catch (SqlException ex)
            {
                sResult = ex.Message.Length > 100 ? ex.Message.Substring(0, 100) : ex.Message;
                connection = null;
            }
            finally
            {
                // Once this disposes the connection, the field is null and must be reassigned
                // through AssignConnection before OpenConnection can use it.
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }
            }
            return bStatus;
        }
        /// <summary>
        /// The caller must pass a transaction on an open connection. After the call that connection
        /// is closed, so the transaction cannot be reused. On a SqlException neither Commit nor
        /// Rollback runs here.
        /// </summary>
        public bool SqlNonQueryExecutor(string sQuery, ref SqlTransaction tTransaction, ref string sResult)
        {
            // Blocks until no other thread, in any instance, is inside this method.
            mutexExecute.WaitOne();
            bool bStatus = false;

            SqlCommand command = new SqlCommand();
            try
            {
                command.Connection = tTransaction.Connection;
                command.CommandText = sQuery;
                command.Transaction = tTransaction;

                // Only a positive count commits: an UPDATE that matches 0 rows is rolled back and
                // reports "No record affected.".
                if (command.ExecuteNonQuery() > 0)
                {
                    bStatus = true;
                    tTransaction.Commit();
                }
                else
                {
                    tTransaction.Rollback();
                    sResult = "No record affected. ";
                }
            }
            catch (SqlException ex)
            {
                sResult = ex.Message.Length > 100 ? ex.Message.Substring(0, 100) : ex.Message;
            }
            finally
            {
                // The command runs on the transaction's own connection, which is closed here.
                command.Connection.Close();
                command.Connection = null;
                command.Dispose();
                // Released in finally, so an exception of any type still lets waiting callers
                // through.
                mutexExecute.ReleaseMutex();
            }
            return bStatus;
        }

        /// <summary>
        /// Returns the affected row count, 0 when nothing was counted, and -100 on a SQL error or
        /// when the connection could not be opened.
        /// </summary>
        public Int32 SqlNonQueryExecutor(string sQuery, ref string sResult, params SqlParameter[] parameters)
        {
            Int32 iStatus = 0;
            SqlCommand command = new SqlCommand();

            try
            {
                if (!SetConnectionNonQuery(ref command, ref sResult))
                {
                    // -100 marks a failure, set apart from any real row count.
                    return iStatus = -100;
                }
                command.CommandText = sQuery;
                AddParameters(command, parameters);
                iStatus = command.ExecuteNonQuery();

                // ExecuteNonQuery gives -1 for statements that report no count, such as a SELECT,
                // and this maps it to 0.
                if (iStatus == -1)
                {
                    iStatus = 0;
                }
            }
            catch (SqlException ex)
            {
                iStatus = -100;
                // Unlike the other handlers, the message is not truncated and is prefixed with the
                // query text.
                sResult = "   " + sQuery + "    " + ex.Message;
            }
            finally
            {
                // This also runs after the early -100 return; it closes the connection made by
                // SetConnectionNonQuery.
                command.Connection.Close();
                command.Dispose();
            }
            return iStatus;
        }

        /// <summary>
        /// Returns an empty table when no connection could be set up and null on a SqlException, so
        /// callers can tell a SQL error from an empty result. Fill opens the closed connection and
        /// closes it again.
        /// </summary>
        public DataTable SqlQueryExecutor(string sQuery, ref string sResult, params SqlParameter[] parameters)
        {

            DataTable dTable = new DataTable();

            SqlCommand command = new SqlCommand();
            try
            {
                if (!SetConnectionQuery(ref command, ref sResult))
                {
                    return dTable;
                }
                command.CommandText = sQuery;
                AddParameters(command, parameters);
                SqlDataAdapter da = new SqlDataAdapter(command);
                da.Fill(dTable);
                da.Dispose();
            }
            catch (SqlException ex)
            {
                dTable = null;
                sResult = "   " + sQuery + "    " + ex.Message;
            }
            finally
            {
                command.Dispose();
            }
            return dTable;

        }

        /// <summary>
        /// The values go to the server apart from the SQL text. A null value is sent as '', as it
        /// stood in the SQL when values were joined into it.
        /// </summary>
        private void AddParameters(SqlCommand command, SqlParameter[] parameters)
        {
            // An omitted params list arrives as an empty array, so nothing is added. A
            // SqlParameter can belong to only one collection, so the same objects should not be
            // passed to a second call.
            foreach (SqlParameter parameter in parameters)
            {
                // DBNull.Value is not null, so it passes unchanged and goes to the server as SQL
                // NULL.
                parameter.Value = parameter.Value ?? "";
                command.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Each call builds its own connection from the connection string, not the shared public
        /// field. An open failure comes back as false, with its message in sResult.
        /// </summary>
        private bool SetConnectionNonQuery(ref SqlCommand command, ref string sResult)
        {
            bool bStatus = true;
            SqlConnection cConnection;
            bStatus = AssignConnection(out cConnection, ref sResult);
            if (bStatus)
            {
                try
                {
                    // Set false first, so an Open exception leaves the result false.
                    bStatus = false;
                    cConnection.Open();
                    bStatus = true;
                }
                catch (Exception ex)
                {
                    sResult = ex.Message.Length > 100 ? ex.Message.Substring(0, 100) : ex.Message;
                }
                // Assigned even after a failed Open, so the caller's finally block can still call
                // Close on command.Connection.
                command.Connection = cConnection;
            }
            return bStatus;
        }

        /// <summary>
        /// Leaves the connection closed; SqlDataAdapter.Fill opens it when needed.
        /// </summary>
        private bool SetConnectionQuery(ref SqlCommand command, ref string sResult)
        {
            bool bStatus = true;
            SqlConnection cConnection;
            bStatus = AssignConnection(out cConnection, ref sResult);
            if (bStatus)
            {
                command.Connection = cConnection;
            }
            return bStatus;
        }



        #endregion

        public bool ResetConnection(string DBKey)
        {
            bool bStatus = true;
            string sResult = "";
            // Reopens the shared connection only when it is Closed; any other state returns true
            // untouched.
            if (connection.State == ConnectionState.Closed)
            {
                bStatus = OpenConnection(ref sResult);
            }
            return bStatus;
        }

    }
}
