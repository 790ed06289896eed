/*
 * Wraps a native dialog for picking an ODBC data source, returning the connection string it fills
 * in, or an empty string when the call returns 0 or fails.
 */
using System.Text;
using System.Runtime.InteropServices;
 

namespace LabelEditor
{
    public class ODBCSelector
    {
        [DllImport("Milelix.ODBCSelector.dll", EntryPoint = "DZODBCSelector", CharSet = CharSet.Ansi)]
        static extern int DZODBCSelector(StringBuilder connectionString);

        public static string SelectODBC()
        {
            try
            {
                // The native function writes into this buffer, so its capacity bounds the
                // connection string it can return.
                StringBuilder builder = new StringBuilder(4106);

                // A zero return gives an empty result, with no text read from the buffer.
                if (DZODBCSelector(builder) == 0)
                    return string.Empty;

                return builder.ToString();
            }
            catch (System.Exception ex)
            {
                // A missing library or failed call is shown, so it is not taken for a cancel.
                System.Windows.MessageBox.Show(ex.Message);
            }
            return "";

        }
    }

    /// <summary>
    /// Holds a database name and data source, both empty until set.
    /// </summary>
    public class ODBCSourceTypeDesc
    {            
        public string Database = string.Empty;
        public string DataSource = string.Empty;
    }
}
