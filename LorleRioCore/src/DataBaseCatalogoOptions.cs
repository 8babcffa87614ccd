/*
 * Holds database settings: an engine selector defaulting to "MySQL", two connection strings named
 * for MySQL and MSSQL, and an integer Imagen setting defaulting to 1.
 */
namespace LorleRio.Core;

public class DataBaseCatalogoOptions
{
    public string DataBaseType { get; set; } = "MySQL";
    public string ConnStringMySQL { get; set; } = "DataBase='bddemo';DataSource=localhost;Port=3306;User=root;Password=<password>;";
    public string ConnStringMSSQL { get; set; } = "Server=sqlserver.example,1433;Initial Catalog=AC_DEMO;Persist Security Info=False;User ID=<user>;Password=<password>;MultipleActiveResultSets=False;Encrypt=True;TrustServerCertificate=False;";
    public int Imagen { get; set; } = 1;
}
