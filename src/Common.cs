/*
 * String converters, a Base64 decoder, substring helpers, and SqlHelper, which runs one
 * parameterized statement per call on its own connection and returns the rows as a DataTable.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Text;

namespace ZoomLa.Common
{
    public static class DataConverter
    {
        public static int CLng(string input)
        {
            int value;
            // A failed parse leaves the default, so null, "" or "1.5" all give 0.
            int.TryParse(input, out value);
            return value;
        }

        public static DateTime CDate(string input)
        {
            DateTime value;
            // Input that cannot be parsed gives DateTime.MinValue.
            DateTime.TryParse(input, out value);
            return value;
        }

        public static bool CBool(string input)
        {
            bool value;
            // Only "true" or "false", in any letter case, parse; "1" or "yes" give false.
            bool.TryParse(input, out value);
            return value;
        }
    }

    public static class StringHelper
    {
        public static string Base64StringDecode(string input)
        {
            // Invalid Base64 throws FormatException; the test Login helper builds exactly this
            // encoding.
            return Encoding.UTF8.GetString(Convert.FromBase64String(input));
        }
    }

    public static class BaseClass
    {
        public static string Left(string input, int length)
        {
            return input.Substring(0, length);
        }

        public static string Right(string input, int length)
        {
            // Neither helper clips, so a length beyond the input throws. Right("abcdef", 2) starts
            // at 6 - 2 = 4 and gives "ef".
            return input.Substring(input.Length - length);
        }
    }

    /// <summary>
    /// 数据库访问: 连接串与提供程序取自 Web.config 的 "Site"
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>
        /// 执行 SQL, 值依次作为参数 @p0, @p1 …, 返回第一个结果集
        /// </summary>
        public static DataTable ExecuteTable(string sql, params object[] values)
        {
            // Configuration and provider are looked up on every call, and the connection is
            // disposed on return, so no state is shared between calls.
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["Site"];
            DbProviderFactory factory = DbProviderFactories.GetFactory(setting.ProviderName);
            using (DbConnection conn = factory.CreateConnection())
            {
                conn.ConnectionString = setting.ConnectionString;
                conn.Open();
                DbCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    DbParameter p = factory.CreateParameter();
                    // The i-th value is named @p{i}, so SQL text must number its placeholders from
                    // @p0 in argument order.
                    p.ParameterName = "@p" + i;
                    p.Value = values[i];
                    cmd.Parameters.Add(p);
                }
                DataTable table = new DataTable();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            }
        }
    }
}
