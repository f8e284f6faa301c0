// Stand-in for SQL Server, done by SQLite: T-SQL to SQLite statement translation.
// Placeholder; the translation itself is written elsewhere.
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

static class TSqlDialect
{
    // Splits a T-SQL batch into statements and rewrites each into SQLite's dialect (parameters stay as @name, which SQLite binds natively).
    public static List<string> Translate(string batch)
    {
        return new List<string> { batch };
    }

    // Registers on a newly opened connection the functions and collations SQLite lacks.
    public static void Register(SqliteConnection conn)
    {
    }
}
