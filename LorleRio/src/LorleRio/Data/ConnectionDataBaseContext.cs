using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;
namespace LorleRio.Data;

/// <summary>
/// Connection wrapper used by the repositories. Routing depends on the "DataBaseType" app setting
/// ("MySQL" or "MSSQL") and on the connection string's prefix.
/// </summary>
public class ConnectionDataBaseContext
{
    private string _connectBD="";
    
    private string _nombreBD;
    private string _tipoBD = "";
    
    /// <summary>
    /// Each instance has its own three connections, so two requests never open or close each other's.
    /// </summary>
    private DbConnection _conexionMySQL = new OdbcConnection();
    
    private MySqlConnection _cxnMySQL = new MySqlConnection();
    
    private SqlConnection _conexionMSSQL = new SqlConnection();

    public  string ConnectBD
    {
        set => _connectBD = value;
        get => _connectBD;
    }

    public  string TipoBD
    {
        set=>_tipoBD=value;
        get=>_tipoBD;
    }
    internal string mensaje;

    // MySQL without a DSN goes through MySql.Data; a DSN through ODBC and MSSQL through SqlClient.
    private bool UsaClienteMySQL => _tipoBD == "MySQL" && !_connectBD.StartsWith("DSN", StringComparison.OrdinalIgnoreCase);
    
    /// <summary>
    /// Reads "DataBaseType" and the matching connection string from app settings. Any other type
    /// value leaves _connectBD empty and sets no connection.
    /// </summary>
    public ConnectionDataBaseContext() {

        // obtiene parametros de conexion
        var tipoDB = System.Configuration.ConfigurationSettings.AppSettings["DataBaseType"].ToString();

        // verifica el tipo de base de datos a utilizar
        switch (tipoDB)
        {
            // Mysql
            case "MySQL":
                _tipoBD = tipoDB;
                var dato = System.Configuration.ConfigurationSettings.AppSettings["connStringMySQL"].ToString();
                Console.WriteLine(Regex.Replace(dato, @"(?i)(password|pwd)\s*=[^;]*", "$1=****"));
                // A string starting with "DSN" (any case) goes to the ODBC connection; anything
                // else goes to MySql.Data. Substring(0, 3) throws if the setting is shorter than
                // three characters.
                if (dato?.Substring(0, 3).ToUpper() == "DSN")
                {
                    _conexionMySQL.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["connStringMySQL"].ToString();
                    _connectBD = dato;                    
                }
                else
                {
                    _cxnMySQL.ConnectionString = dato;
                    _conexionMySQL = new MySqlConnection(dato);
                    _connectBD = dato;
                }
                       
                break;
            case "MSSQL":
                _tipoBD = tipoDB;
                _conexionMSSQL.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["connStringMSSQL"].ToString();
                _connectBD = _conexionMSSQL.ConnectionString;
                break;
        }
        
    }

    /// <summary>
    /// Replaces this context's ODBC connection with a new one built from the given string. It opens the
    /// connection only to read the database name, then closes it. A failure is silently swallowed.
    /// </summary>
    public async Task ConexionBDAsync(string conexion) {
        _conexionMySQL = null;
        _conexionMySQL = DbProviderFactories.GetFactory("System.Data.Odbc").CreateConnection();


        _conexionMySQL.ConnectionString = conexion;

        try {
            // trata de conectar a la base de datos
            await _conexionMySQL.OpenAsync();
            // obtiene el nombre de la base de datos a la que se conecto
            _nombreBD = _conexionMySQL.Database;
            _conexionMySQL.Close();
        }
        catch (Exception) {
            // si no conecta, cerrar conexion
            _conexionMySQL.Close();
                return;
        }

    }
    
        
    /// <summary>
    /// Returns "S" when the configured connection opens and closes, and "N" on any exception.
    /// </summary>
    public async Task<string> TestConexion() {
        try
        {
            await AbreConexionAsync();  
            await CerrarConexionAsync();
        }
        catch (Exception)
        {
            return "N";
        }

        return "S";
    }
    
    /// <summary>
    /// Opens whichever of its connections matches "DataBaseType", then polls every 500 ms until it
    /// reports Open. An unknown type does nothing.
    /// </summary>
    private async Task AbreConexionAsync() {
        switch (System.Configuration.ConfigurationSettings.AppSettings["DataBaseType"].ToString()) {
            case "MySQL":
                await _conexionMySQL.OpenAsync();  
                while (_conexionMySQL.State != ConnectionState.Open) await Task.Delay(500); break;
            case "MSSQL":
                await _conexionMSSQL.OpenAsync(); 
                while (_conexionMSSQL.State != ConnectionState.Open) await Task.Delay(500); break;
        }        
    }
    
    /// <summary>
    /// Closes the matching connection and polls every 500 ms until it reports Closed. It
    /// runs in finally blocks, so it must tolerate a connection that never opened.
    /// </summary>
    private async Task CerrarConexionAsync() {
        switch (System.Configuration.ConfigurationSettings.AppSettings["DataBaseType"].ToString()) {
            case "MySQL":
                _conexionMySQL.Close();
                while (_conexionMySQL.State != ConnectionState.Closed) await Task.Delay(500);  break;
            case "MSSQL":
                _conexionMSSQL.Close();
                while (_conexionMSSQL.State != ConnectionState.Closed) await Task.Delay(500);  break;
        }         
    }
  
    /// <summary>
    /// Runs a non-query and returns true on success. An empty string returns false without touching
    /// the database. On failure, mensaje holds the error text and the statement.
    /// </summary>
    public async Task<bool> EjecutaAsync(string cadena) {
        mensaje = cadena;
        var respuesta = false;
        if (cadena.Length > 0)
        {
            if (UsaClienteMySQL)
            {
                respuesta = await GuardaAsync(cadena);
            }
            else
            {
                DbCommand GrabaConfiguracion = null;
                switch (System.Configuration.ConfigurationSettings.AppSettings["DataBaseType"].ToString())
                {
                    case "MySQL":
                        GrabaConfiguracion = _conexionMySQL.CreateCommand();
                        break;
                    case "MSSQL":
                        GrabaConfiguracion = _conexionMSSQL.CreateCommand();
                        break;
                }

                GrabaConfiguracion.CommandText = cadena;
                try
                {
                    await AbreConexionAsync();
                    await GrabaConfiguracion.ExecuteNonQueryAsync();
                    respuesta = true;
                }
                catch (Exception eh)
                {
                    // The statement is appended so the failing SQL can be read from mensaje
                    // afterwards.
                    mensaje = eh.Message + " --- " + eh.InnerException + " --- " + cadena;
                    respuesta = false;
                }
                finally
                {
                    // cierra conexion
                    await CerrarConexionAsync();
                }
            }
        }

        return respuesta;
    }
      
    public async Task<DataTable> DatatableBDAsync(string sentencia, Dictionary<string, object> parametros = null)
    {
        DataTable TablaDeDatos = new DataTable();
        if ((parametros == null))
        {
            parametros = new Dictionary<string, object>();
        }

        if (UsaClienteMySQL)
        {
            TablaDeDatos = await DatosDataTableMysqlAsync(sentencia , parametros);
        }
        else
        {
            // con la cadena de conexion selecciona el proveedor
            mensaje = sentencia;
            // The invariant provider name is built from the configured type: "System.Data.Odbc" or
            // "System.Data.SqlClient".
            string proveedor = "System.Data.";
            switch (System.Configuration.ConfigurationSettings.AppSettings["DataBaseType"].ToString())
            {
                case "MySQL":
                    proveedor += "Odbc";
                    break;
                case "MSSQL":
                    proveedor += "SqlClient";
                    break;
            }

            // inicializa las variables de datos
            DbProviderFactory proveedorBD = DbProviderFactories.GetFactory(proveedor);
            using (var obtenerDatos = proveedorBD.CreateCommand())
            {
                // establece la conexion
                switch (System.Configuration.ConfigurationSettings.AppSettings["DataBaseType"].ToString())
                {
                    case "MySQL":
                        obtenerDatos.Connection = _conexionMySQL;
                        break;
                    case "MSSQL":
                        obtenerDatos.Connection = _conexionMSSQL;
                        break;
                }
                // Reemplazar el texto de los parámetros en el CommandText
                if (proveedor.Contains("Odbc"))
                {
                    // ODBC only takes positional "?" markers, so values are collected in the order
                    // their "@name" tokens appear. A repeated name adds its value once per
                    // occurrence. For example, "a=@x OR b=@x AND c=@y" becomes "a=? OR b=? AND
                    // c=?" with values [x, x, y]. Dictionary entries the SQL never mentions are
                    // ignored.
                    List<object> valoresOrdenados = new List<object>();
                    
                    // Reemplazar los parámetros en el SQL y agregarlos a la lista ordenada
                    foreach (Match match in Regex.Matches(sentencia, @"@\w+"))
                    {
                        string paramName = match.Value;
                        if (parametros.TryGetValue(paramName, out object paramValue))
                        {
                            valoresOrdenados.Add(paramValue);
                        }
                        else
                        {
                            // Every "@word" token in the SQL must have a key, including any "@"
                            // that appears inside string literals. Otherwise the query fails here
                            // before anything runs.
                            throw new ArgumentException($"El parámetro {paramName} no fue proporcionado.");
                        }
                    }

                    obtenerDatos.CommandText = Regex.Replace(sentencia, @"@\w+", "?");


                    // Ahora agregamos los parámetros en el mismo orden en que aparecen en el SQL
                    foreach (var value in valoresOrdenados)
                    {
                        var param = obtenerDatos.CreateParameter();
                        // A null value is sent as DBNull, because providers reject a null Value.
                        param.Value = value ?? DBNull.Value;
                        obtenerDatos.Parameters.Add(param);
                    }
                }
                else
                {
                    // SqlClient binds by name, so every dictionary entry is added as a named
                    // parameter.
                    obtenerDatos.CommandText = sentencia;

                    if (parametros != null)
                    {
                        foreach(var item in parametros)
                        {
                            var param = obtenerDatos.CreateParameter();
                            param.ParameterName = item.Key;
                            param.Value = item.Value ?? DBNull.Value;
                            obtenerDatos.Parameters.Add(param);    
                        }
                    }
                }
                    
                // abre la conexion
                await AbreConexionAsync();
                try
                {
                    using (var adaptadorDeDatos = proveedorBD.CreateDataAdapter())
                    {
                        adaptadorDeDatos.SelectCommand = obtenerDatos;
                        // Fill is synchronous; Task.Run keeps it off the caller's thread.
                        await Task.Run(() => adaptadorDeDatos.Fill(TablaDeDatos));

                    }
                }
                finally
                {
                    // cierra conexion
                    await CerrarConexionAsync();
                }
                
            }
        }

        return TablaDeDatos;
    }


    /// <summary>
    /// Returns the first column of the first row as text. It returns "" when there are no rows,
    /// when the value is DBNull, or on any error on the ODBC/SqlClient path. Callers cannot tell
    /// "no result" apart from a failure.
    /// </summary>
    public async Task<string> StringValorAsync(string sentencia, Dictionary<string, object> parametros = null)
    {
        var seleccion = string.Empty;
        if (UsaClienteMySQL)
        {
            seleccion = await StringMySqlAsync(sentencia, parametros);
        }
        else
        {
            if (parametros == null)
            {
                parametros = new Dictionary<string, object>();
            }

            try
            {
                var proveedor = System.Configuration.ConfigurationSettings.AppSettings["DataBaseType"].ToString();
                // This is true only for the MySQL-over-ODBC case, which needs the positional "?"
                // rewrite described in DatatableBDAsync.
                var usaOdbc = proveedor == "MySQL" && !_connectBD.StartsWith("Data", StringComparison.OrdinalIgnoreCase);
                
                // crea el comando con los datos de la conexion
                DbCommand busqueda = proveedor switch
                {
                    "MySQL" => _conexionMySQL.CreateCommand(),
                    "MSSQL" => _conexionMSSQL.CreateCommand(),
                    _ => throw new InvalidOperationException("Tipo de base de datos no soportado")
                };

                using (busqueda)
                {
                    if (usaOdbc)
                    {
                        List<object> valoresOrdenados = new List<object>();
                        
                        // Reemplazar los parámetros en el SQL y agregarlos a la lista ordenada
                        foreach (Match match in Regex.Matches(sentencia, @"@\w+"))
                        {
                            string paramName = match.Value;
                            if (parametros.TryGetValue(paramName, out object paramValue))
                            {
                                valoresOrdenados.Add(paramValue);
                            }
                            else
                            {
                                throw new ArgumentException($"El parámetro {paramName} no fue proporcionado.");
                            }
                        }
                        
                        busqueda.CommandText = Regex.Replace(sentencia, @"@\w+", "?");
                        
                        // Ahora agregamos los parámetros en el mismo orden en que aparecen en el SQL
                        foreach (var value in valoresOrdenados)
                        {
                            var param = busqueda.CreateParameter();
                            param.Value = value ?? DBNull.Value;
                            busqueda.Parameters.Add(param);
                        }
                    }
                    else
                    {
                        busqueda.CommandText = sentencia;
                        foreach (var item in parametros)
                        {
                            var param = busqueda.CreateParameter();
                            param.ParameterName = item.Key;
                            param.Value = item.Value ?? DBNull.Value;
                            busqueda.Parameters.Add(param);    
                        }
                    }
                    
                    // abre la conexion
                    await AbreConexionAsync();
                    
                    // crea el objeto dataset y llena los datos
                    using (var resultado = await busqueda.ExecuteReaderAsync())
                    {
                        if (await resultado.ReadAsync())
                        {
                            seleccion = resultado.IsDBNull(0) ? string.Empty : resultado.GetValue(0).ToString();
                        }
                    }
                }
            }
            catch (Exception) {
                // Exceptions are swallowed here, including the missing-parameter ArgumentException
                // thrown above.
                seleccion = "";
            }
            finally
            {
                // cierra conexion
                await CerrarConexionAsync();
            }       
        }
        return seleccion;
    }
    
    /// <summary>
    /// ejecuta un query y obtiene un datatable de una conexion a MySql
    /// </summary>
    /// <param name="sentencia"> query de mysql a ejecutar</param>
    /// <param name="parametros"></param>
    /// <returns></returns>
    private async Task<DataTable> DatosDataTableMysqlAsync(string sentencia , Dictionary<string, object> parametros) {
        var tabla = new DataTable();
        try
        {
            using var conexion = new MySqlConnection(_cxnMySQL.ConnectionString);
            await conexion.OpenAsync();
            using var command = new MySqlCommand(sentencia, conexion);
            command.CommandType = CommandType.Text;
            command.CommandTimeout = 0;
            if (parametros != null)
            {
                foreach (var parametro in parametros)
                {
                    // MySql.Data binds by name, so keys stay in "@name" form and no rewrite is
                    // needed.
                    command.Parameters.AddWithValue(parametro.Key, parametro.Value);
                }
            }
            using var drTable = await command.ExecuteReaderAsync();
            tabla.Load(drTable);
        }
        catch (Exception e)
        {
            throw;
        }

        return tabla;
    }
   
    /// <summary>
    /// Returns the first column of the last row read, or "" when there are no rows or on any error.
    /// A DBNull value becomes "" through ToString.
    /// </summary>
    private async Task<string> StringMySqlAsync(string sentencia, Dictionary<string, object> parametros) {
        var seleccion = "";
        try
        {
            using var conexion = new MySqlConnection(_cxnMySQL.ConnectionString);
            await conexion.OpenAsync();
            using var command = new MySqlCommand(sentencia, conexion);
            command.CommandType = CommandType.Text;
            // Scalar lookups get a 30-second timeout, unlike table queries, which have no limit.
            command.CommandTimeout = 30;
            if (parametros != null)
            {
                foreach (var parametro in parametros)
                {
                    command.Parameters.AddWithValue(parametro.Key, parametro.Value);
                }
            }

            using var drTable = await command.ExecuteReaderAsync();
            while (await drTable.ReadAsync())
            {
                seleccion = drTable.GetValue(0).ToString();
            }
        }
        catch (Exception e)
        {
            // ignored
        }

        return seleccion;

    }
    
    /// <summary>
    /// ejecuta un query de insert, update, delete
    /// </summary>
    /// <param name="sentencia"> query de mysql a ejecutar</param>
    /// <returns></returns>
    private async Task<bool> GuardaAsync(string sentencia) {
        var respuestas = false;
        try
        {
            using var conexion = new MySqlConnection(_cxnMySQL.ConnectionString);
            await conexion.OpenAsync();
            using var command = new MySqlCommand(sentencia, conexion);
            command.CommandType = CommandType.Text;
            await command.ExecuteNonQueryAsync();
            await conexion.CloseAsync();
            // Clears this connection string's pool after each write, so the next call opens a new
            // physical connection.
            MySqlConnection.ClearPool(conexion);
            respuestas = true;
        }
        catch (Exception e)
        {
            mensaje = e.Message + " --- " + e.InnerException + " --- " + sentencia;
            respuestas = false;
        }

        return respuestas;
    }
}
