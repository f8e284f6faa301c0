// Stand-in for the maker's data application block, which no package registry serves:
// the two SqlHelper calls that the risk-adjustment code makes, over System.Data.SqlClient.
using System.Data;
using System.Data.SqlClient;

namespace CPHRE.DataApplicationBlock
{
    public sealed class SqlHelper
    {
        private SqlHelper() { }

        public static DataSet ExecuteDataset(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            DataSet ds = new DataSet();
            // SqlDataAdapter.Fill opens a closed connection and closes it again; an open one stays open.
            using (SqlDataAdapter da = new SqlDataAdapter(PrepareCommand(connection, commandType, commandText, commandParameters)))
                da.Fill(ds);
            return ds;
        }

        public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            bool mustClose = connection.State != ConnectionState.Open;
            if (mustClose)
                connection.Open();
            try
            {
                return PrepareCommand(connection, commandType, commandText, commandParameters).ExecuteNonQuery();
            }
            finally
            {
                if (mustClose)
                    connection.Close();
            }
        }

        private static SqlCommand PrepareCommand(SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand(commandText, connection);
            cmd.CommandType = commandType;
            if (commandParameters != null)
                cmd.Parameters.AddRange(commandParameters);
            return cmd;
        }
    }
}
