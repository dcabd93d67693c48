using System;
using System.IO;
using System.Net;
using System.Data;
using System.Security;

namespace ElleLix.HistClient.Util
{
   /// <summary>
   /// Class for managing HTTP connections to Microsoft SQL Server.
   /// </summary>
   public class aaSqlHttpConnection
   {
      public aaSqlHttpConnection()
      {
         m_networkCredential = new NetworkCredential();
         // An empty server name makes the request URL just the base address.
         SQLServer = "";  //initializes to local server
         BaseAddress = "http://localhost/";
      }

      /// <summary>
      /// The LoginID for use during authentication.
      /// </summary>
      public string LoginID
      {
         get { return m_networkCredential.UserName; }
         set { m_networkCredential.UserName = value; }
      }

      /// <summary>
      /// The password for the LoginID.
      /// </summary>
      public SecureString Password
      {
         get { return m_networkCredential.SecurePassword; }
         set { m_networkCredential.SecurePassword = value; }
      }

      /// <summary>
      /// Domain for use during Windows authentication, or name of the SQL Server instance.
      /// </summary>
      public string Domain
      {
         get { return m_networkCredential.Domain; }
         set { m_networkCredential.Domain = value; }
      }

      /// <summary>
      /// The base URL to use for the HTTP connection.
      /// </summary>
      public string BaseAddress
      {
         get { return m_baseAddress; }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            m_baseAddress = value;
            // A trailing slash is enforced so that BaseAddress followed by SQLServer forms a valid
            // path.
            if (!m_baseAddress.EndsWith("/")) m_baseAddress += "/";
         }
      }

      /// <summary>
      /// The name of the SQL Server as configured in the web.config file on the
      /// web server.
      /// </summary>
      public string SQLServer
      {
         get { return m_SqlServer; }
         set { m_SqlServer = value; }
      }

      /// <summary>
      /// Connects to the SQL Server via HTTP - and makes sure it worked.
      /// </summary>
      public void Open()
      {
         //check for the correctness of the connection...
         DataView dv = ExecuteSQL("SELECT edition=SERVERPROPERTY('Edition')");  //cheapest statement in SQL Server

         // The row count is read only so that a failing query surfaces as an exception; the view
         // itself is thrown away.
         if (dv != null)
         {
            int rows = dv.Count;
         }
      }

      /// <summary>
      /// Sends a raw SQL statement to the SQL-HTTP server for execution - statement
      /// does **not** have an 'SELECT...FOR XML' clause appended before executing.
      /// </summary>
      /// <param name="sqlStatementString">The SQL that should be executed.</param>
      public void ExecuteRawSQL(string sqlStatementString)
      {
         string requestString = string.Format("sql={0}", Encode(sqlStatementString));

         using (WebResponse resp = SubmitRequest(requestString))
         {
            resp.Close();
         }
      }

      public DataView ExecuteSQL(string sqlStatementString, bool ignoreZeroRowCountException = false)
      {
         // This code executes a SQL statement, and returns a resulting DataView
         // which contains the results/data from the executed statement.

         // Appends 'FOR XML...' part to the SQL to have SQL return XML instead
         // of a tabular result set.
         string requestString = string.Format(
             "sql={0}\n FOR XML RAW,BINARY BASE64, XMLDATA&root=data", Encode(sqlStatementString));

         using (WebResponse resp = SubmitRequest(requestString))
         {
            using (Stream receiveStream = resp.GetResponseStream())
            {
               // read the schema and data in stride...
               using (DataSet ds = new DataSet())
               {
                  // Constraints are off so the inline schema cannot reject rows while loading.
                  ds.EnforceConstraints = false;
                  ds.ReadXml(receiveStream);
                  // No table means no rows or a failed query; this throws unless the caller opted
                  // to get null.
                  if (ds.Tables.Count == 0)
                  {
                    if (ignoreZeroRowCountException)
                    {
                      return null;
                    }
                    else
                    {
                      this.ThrowBadQueryException();
                    }
                  }

                  DataTable data = ds.Tables[0];
                  // The table is detached from the DataSet before it is disposed, and its view is
                  // returned to the caller.
                  ds.Tables.Remove(data);
                  return data.DefaultView;
               }
            }
         }
      }

      /// <summary>
      /// Executes a SQL Statement that is non-query based: Insert/Update/Delete. Unlike 'ExecuteSQL', this method returns the number 
      /// of rows affected by the last statement @@ROWCOUNT variable.
      /// </summary>
      /// <param name="sqlNonQueryString">The Non-Query SQL that should be executed.</param>
      /// <returns>The named of rows affected by the last SQL statement.</returns>
      public int ExecuteNonQuery(string sqlNonQueryString)
      {
         // The row count is appended as a separate SELECT, so the result is that statement's
         // single value; this relies on the non-query statement producing no earlier result.
         DataView data = this.ExecuteSQL(sqlNonQueryString + " SELECT rowsAffected=@@ROWCOUNT ");
         return (int)data.Table.Rows[0][0];
      }

      private void ThrowBadQueryException()
      {
         throw new Exception(s_localizer.GetString("aaHttpConnection_QueryException"));
      }

      #region Private/Internal Helper Methods

      /// <summary>
      /// Submits a HTTP request to the SQL web server...
      /// </summary>
      private WebResponse SubmitRequest(string requestString)
      {
         //do the request
         WebRequest req = WebRequest.Create(string.Format("{0}{1}", BaseAddress, SQLServer));
         req.Credentials = m_networkCredential;
         req.Method = "POST";

         using (Stream outstream = req.GetRequestStream())
         {
            // The writer is flushed but not disposed; the using block closes the request stream.
            StreamWriter writer = new StreamWriter(outstream, aaUtilities.GetDefaultEncoding());
            writer.Write(requestString);
            writer.Flush();
         }

         return req.GetResponse();
      }

      /// <summary>
      /// Encodes the input using the SQL's rules, constrained by the limitations of
      /// Microsoft's SQL-HTTP.  The '%' MUST BE FIRST.
      /// </summary>
      /// <param name="input">The input string.</param>
      /// <returns>The encoded string.</returns>
      private string Encode(string input)
      {
         // "%" must be encoded first, otherwise the "%" added by later replacements would be
         // encoded again; for example "+" becomes "%2B", not "%252B".
         return input.Replace("%", "%25")
                    .Replace("+", "%2B")
                    .Replace("/", "%2F")
                    .Replace("?", "%3F")
                    .Replace("#", "%23")
                    .Replace("&", "%26");
      }
      #endregion
      private NetworkCredential m_networkCredential;  // The user/password to use for http
      private string m_SqlServer;      // The SQL Server
      private string m_baseAddress;    // The IIS Server to connect to.

      private static aaLocalizer s_localizer = aaLocalizer.GetLocalizer("ElleLix.HistClient.Util.Localization");

      

   }
}
