using System.Collections;
using System.Data.SqlClient;

namespace DM2WebDB
{
    // One row of the table dmSetting (dmSetting.sql), keyed on url.
    public class dmSetting
    {
        public enum Columns { url, value }

        private Hashtable htValues = new Hashtable();

        public object this[string column]
        {
            get { return htValues[column]; }
            set { htValues[column] = value; }
        }

        // Updates the row with this url, or inserts it where there is none.
        public void Save(SqlConnection conn)
        {
            SqlCommand cmd = new SqlCommand("UPDATE dmSetting SET value = @value WHERE url = @url", conn);
            cmd.Parameters.AddWithValue("@url", this[Columns.url.ToString()]);
            cmd.Parameters.AddWithValue("@value", this[Columns.value.ToString()]);
            if (cmd.ExecuteNonQuery() == 0)
            {
                cmd.CommandText = "INSERT INTO dmSetting (url, value) VALUES (@url, @value)";
                cmd.ExecuteNonQuery();
            }
        }
    }
}
