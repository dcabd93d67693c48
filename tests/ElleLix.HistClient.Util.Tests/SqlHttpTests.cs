/*
 * Runs aaSqlHttpConnection against a Python HTTP server started for each test on a free loopback
 * port. The constructor starts the server and points the connection at it, and Dispose kills the
 * server process. The tests check that statements, row counts and typed values round-trip, and how
 * a query with no result table is reported.
 */
using System;
using System.Data;
using System.Diagnostics;
using Xunit;

namespace ElleLix.HistClient.Util.Tests
{
    public class SqlHttpTests : IDisposable
    {
        private readonly Process m_server;
        private readonly aaSqlHttpConnection m_connection = new aaSqlHttpConnection();

        public SqlHttpTests()
        {
            int port;
            // Returns only after the server has printed its ready line, so requests made by the
            // test find it listening.
            m_server = StandIns.StartSqlServer(out port);
            m_connection.BaseAddress = "http://127.0.0.1:" + port;
        }

        public void Dispose()
        {
            // Kill ends the process; Dispose then releases the handle.
            m_server.Kill();
            m_server.Dispose();
        }

        [Fact]
        public void StoresAndReadsRowsOverHttp()
        {
            m_connection.Open();
            m_connection.ExecuteRawSQL("CREATE TABLE Marks (Name TEXT, Value REAL, Quality INTEGER)");

            // The name holds characters that are special in URLs to show they survive the request
            // encoding; both rows count, giving 2.
            int rows = m_connection.ExecuteNonQuery("INSERT INTO Marks VALUES ('a % + & / ? # b', 1.5, 192), ('c', 2.5, 0)");
            // Doubled=Value*2 is alias syntax, so the view gets a column named Doubled; ORDER BY
            // Name puts the 'a' row first.
            DataView view = m_connection.ExecuteSQL("SELECT Name, Value, Doubled=Value*2, Quality FROM Marks ORDER BY Name");

            Assert.Equal(2, rows);
            Assert.Equal(2, view.Count);
            Assert.Equal("a % + & / ? # b", view[0]["Name"]);
            Assert.Equal(1.5, view[0]["Value"]);
            Assert.Equal(3.0, view[0]["Doubled"]);
            // The boxed value must be an Int32 for this Equal to pass, so the column type survives
            // the transport.
            Assert.Equal(192, view[0]["Quality"]);
            Assert.Equal("c", view[1]["Name"]);
        }

        [Fact]
        public void NoResultTableThrowsTheLocalizedTextOrGivesNull()
        {
            m_connection.ExecuteRawSQL("CREATE TABLE Empty (Name TEXT)");

            // An empty result counts as no result table and, by default, throws a plain Exception
            // with this message.
            Exception e = Assert.Throws<Exception>(() => m_connection.ExecuteSQL("SELECT Name FROM Empty"));
            Assert.Equal("The query returned no result table, or it failed on the server.", e.Message);
            Assert.Null(m_connection.ExecuteSQL("SELECT Name FROM Empty", true));
            // With the second argument true, both the empty table and a missing table give null
            // instead of throwing.
            Assert.Null(m_connection.ExecuteSQL("SELECT Name FROM Missing", true));
        }
    }
}
