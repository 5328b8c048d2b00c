using System;
using System.IO;
using SQL_LIB;
using Xunit;

namespace LandeVik.Tests
{
    public class SqlClassTests
    {
        [Fact]
        public void Probe()
        {
            var sql = new sql_class();
            sql.write_setup("s_id", "bob");
            Assert.Equal("bob", sql.get_setup("s_id"));
            Console.WriteLine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
        }
    }
}
