/*
 * Column value kinds: text, date-time, integer, decimal and BLOB.
 */
namespace System.Data.SQLite
{
    public enum ColType
    {
        Text,
        DateTime,
        Integer,
        Decimal,
        BLOB
    }
}
