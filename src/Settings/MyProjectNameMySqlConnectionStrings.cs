/*
 * Extension methods that store a MySQL connection string in IConfiguration under a caller-chosen
 * key and read it back as a MySqlConnectionStringBuilder.
 */
using MySqlConnector;
using Microsoft.Extensions.Configuration;

namespace DraveLia.MyProjectName.Settings;

public static class MyProjectNameMySqlConnectionStrings
{
    public static void AddOrSetConnectionStrings(
        this IConfiguration configuration,
        string connectionStringName,
        MySqlConnectionStringBuilder builder)
    {
        // Stored at the exact key given, not under a ConnectionStrings section, so the reader must
        // pass the same key.
        configuration[connectionStringName] = builder.ConnectionString;
    }

    public static MySqlConnectionStringBuilder GetMySqlConnectionStringBuilder(
        this IConfiguration configuration,
        string connectionStringName)
    {
        return new MySqlConnectionStringBuilder(
            configuration[connectionStringName]
        );
    }
}
