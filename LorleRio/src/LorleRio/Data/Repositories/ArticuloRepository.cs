/*
 * Looks up catalogue articles as DataTables through the injected ConnectionDataBaseContext, always
 * passing search values as "@name" parameters rather than splicing them into the SQL.
 * BuscarArticulo is the entry point. A non-empty search text is first tried as a barcode in
 * tblUndCosPreArt, then as an article code, an extra code or a description, while an empty text
 * lists every stock article. The barcode path reads tblCatArticulos directly, but every other
 * search joins tblArtTiposAlmacen with COD_TIP = 1 and ES_SERVICIO = 0, so services and other
 * types are left out. TipoMercancia applies the same COD_TIP = 1 test to a table the caller
 * already holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using LorleRio.Core.Entities.Response;
using LorleRio.Core.Enum;
using LorleRio.Core.Interfaces.IRepositories;

namespace LorleRio.Data.Repositories;

public class ArticuloRepository:IArticuloRepository
{
    /// <summary>
    /// One context serves every query of this repository, and each query opens and closes its
    /// connection inside that context.
    /// </summary>
    private readonly ConnectionDataBaseContext _connectionDataBaseAsync;

    public ArticuloRepository(ConnectionDataBaseContext connectionDataBaseAsync)
    {
        _connectionDataBaseAsync = connectionDataBaseAsync;
    }


    public async Task<DataTable> BuscarArticulo(Busqueda search)
    {
        var dtGetBarCode = new DataTable();
        var dtArticulo = new DataTable();

        // Only a non-empty text is searched for; an empty one means "list all".
        if (search.Articulo.Length > 0)
        {
            // query que busca con el parametro tipo mercancia
            var query = $@"SELECT * FROM tblUndCosPreArt WHERE COD_BARRAS = @codigoArt";
            
            // ejecuta el query
            var parametros = new Dictionary<string, object>{{ "@codigoArt", search.Articulo }};
            dtGetBarCode = await _connectionDataBaseAsync.DatatableBDAsync(query, parametros);

            // verifica si encontro registros a partir del codigo de barras
            if (dtGetBarCode.Rows.Count > 0)
            {
                    // A barcode hit yields the article code, and the lookup then goes to the
                    // article catalogue.
                    dtArticulo = await BuscarArticuloPorBarCode(dtGetBarCode);

            }
            else
            {
                // Without a barcode row, TipoBusqueda decides between code lookup and description
                // lookup.
                dtArticulo = await BuscarArticuloDirectoTabla(search.Articulo, search);  
            }
            
        }
        else
        {
            dtArticulo = await ObtenerTodoLosArticulos(search);  
        }
        

        return dtArticulo;
    }

    /// <summary>
    /// Keeps only rows whose COD1_ART has a COD_TIP = 1 entry, removing the others from the passed
    /// table itself, which is also the returned one.
    /// </summary>
    public async Task<DataTable> TipoMercancia(DataTable catArt)
    {
        var parametros = new Dictionary<string, object>();
        // verifica si encontro articulo y verifica si es mercancia
        if (catArt.Rows.Count > 0)
        {
            for (var i = 0; i < catArt.Rows.Count; i++)
            {
                var query = $@"SELECT COUNT(*) FROM tblArtTiposAlmacen WHERE COD_TIP = 1 AND COD1_ART = @catArt;";
                // envia los parametros
                parametros.Clear();
                parametros["@catArt"] = catArt.Rows[i]["COD1_ART"].ToString();
                // A failed count query comes back as "" rather than "0", so a row whose count
                // could not be read stays in the table.
                if (await _connectionDataBaseAsync.StringValorAsync(query, parametros) == "0")
                {
                    catArt.Rows.RemoveAt(i);
                            
                    // Example: with rows A, B, C and B removed at i = 1, C shifts to index 1, i
                    // drops to 0 and the loop's increment brings it back to 1, so C is still
                    // checked.
                    i--; // Retroceder el índice para volver a comprobar el siguiente elemento
                }
            }
        }

        return catArt;
    }

    /// <summary>
    /// Returns every stock, non-service article; the Busqueda argument is not used here.
    /// </summary>
    private async Task<DataTable> ObtenerTodoLosArticulos(Busqueda search)
    {
     
            string sql = @"SELECT ca.COD1_ART, ca.DES1_ART, ca.ARCHIVO, ca.IMGBIT_ART FROM tblCatArticulos ca 
                INNER JOIN tblArtTiposAlmacen ata on ca.COD1_ART = ata.COD1_ART 
                WHERE ata.COD_TIP = 1 AND ata.COD1_ART = ca.COD1_ART AND ca.ES_SERVICIO = 0;";

          
            var parametros = new Dictionary<string, object>();

            sql = sql + ";";
            
            return await _connectionDataBaseAsync.DatatableBDAsync(sql, parametros);
            
    }

    /// <summary>
    /// Only the first row's COD1_ART is used, even if the barcode matched several rows.
    /// </summary>
    private async Task<DataTable> BuscarArticuloPorBarCode(DataTable dtArt)
    {
        // Obtener el código del artículo
        var codArt = dtArt.Rows[0]["COD1_ART"].ToString();
        
        var query = "SELECT COD1_ART, DES1_ART, ARCHIVO, IMGBIT_ART FROM tblCatArticulos WHERE COD1_ART = @codArt;";
        
        // ejecuta el query
        var parametros = new Dictionary<string, object>{{ "@codArt", codArt }};
        return await _connectionDataBaseAsync.DatatableBDAsync(query, parametros);
    }

    private async Task<DataTable> BuscarArticuloDirectoTabla(string barcode, Busqueda search)
    {
        // edit en la Busqueda por codigo de aritulo y por codigo extra
        if (search.TipoBusqueda == TiposBusqueda.Codigo)
        {
            // Article codes take priority; extra codes are tried only when no article code
            // matched.
            var articulos = await BuscarPorCodigoArticulo(barcode, search.BusquedaExacta);
            if (articulos.Rows.Count > 0)
            {
                return articulos;
            }

            // Si no se encontró por código de artículo, buscar por código extra
            var resultadosCodigoExtra = await BuscarPorCodigoExtra(barcode);
            if (resultadosCodigoExtra.Rows.Count > 0)
            {
                return resultadosCodigoExtra;
            }
            // Si no se encontró nada, retornar DataTable vacío
            return new DataTable();
        }

        // Si no cumple con ninguna condición, realizar la búsqueda por descripción
        return await BuscarPorDescripcion(barcode, search);
    }
    
    private async Task<DataTable> BuscarPorCodigoArticulo(string barcode, bool exactMatch)
    {
        // A non-exact search is a prefix match: "AB1" becomes "AB1%", matching codes such as "AB1"
        // and "AB100".
        var condicionBusqueda = exactMatch ? "ca.COD1_ART = @barcode " : "ca.COD1_ART LIKE @barcodeLike";
        var query = $@"SELECT ca.COD1_ART, ca.DES1_ART, ca.ARCHIVO, ca.IMGBIT_ART 
                          FROM tblCatArticulos ca 
                          INNER JOIN tblArtTiposAlmacen ata ON ca.COD1_ART = ata.COD1_ART 
                          WHERE ata.COD_TIP = 1 
                          AND {condicionBusqueda}
                          AND ca.ES_SERVICIO = 0;";
      
        // Both values are always supplied. The ODBC path binds only the names that appear in the
        // SQL, in order, so the unused one is dropped there, while the MySQL-client and SqlClient
        // paths add both by name.
        var parametros = new Dictionary<string, object>
        {
            { "@barcode", barcode },
            { "@barcodeLike", barcode + "%" },
            
        };

        return await _connectionDataBaseAsync.DatatableBDAsync(query, parametros);
    }

    private async Task<DataTable> BuscarPorCodigoExtra(string barcode)
    {
      
     
        // Buscar código de artículo extra en tblCodArticuloExtra
        var queryExtra = "SELECT COD_ART FROM tblCodArticuloExtra WHERE CODART_EXTRA = @barcode;";
        var parametros = new Dictionary<string, object> { { "@barcode", barcode } };
        // Only the first column of one row is used, so at most one linked article code is
        // followed; "" stands for both no match and a failed query.
        var resultadoCodigoExtra = await _connectionDataBaseAsync.StringValorAsync(queryExtra, parametros);

        if (string.IsNullOrEmpty(resultadoCodigoExtra))
        {
            return new DataTable(); // No se encontró en tblCodArticuloExtra
        }

        // Buscar el artículo en catArt usando el código de artículo extra
        var queryArticulo = @"SELECT ca.COD1_ART, ca.DES1_ART, ca.ARCHIVO, ca.IMGBIT_ART 
                              FROM tblCatArticulos ca 
                              INNER JOIN tblArtTiposAlmacen ata ON ca.COD1_ART = ata.COD1_ART 
                              WHERE ata.COD_TIP = 1 AND ca.COD1_ART = @codArt AND ca.ES_SERVICIO = 0";
        queryArticulo = queryArticulo + ";";
        return await _connectionDataBaseAsync.DatatableBDAsync(queryArticulo, new Dictionary<string, object> { { "@codArt", resultadoCodigoExtra } });
    }

    private async Task<DataTable> BuscarPorDescripcion(string barcode, Busqueda search)
    {
          
            var query = @"SELECT ca.COD1_ART, ca.DES1_ART, ca.ARCHIVO, ca.IMGBIT_ART 
                    FROM tblCatArticulos ca 
                    INNER JOIN tblArtTiposAlmacen ata ON ca.COD1_ART = ata.COD1_ART
                    WHERE ata.COD_TIP = 1 AND ca.DES1_ART LIKE @barcode AND ca.ES_SERVICIO = 0";

            // Matches the text anywhere in the description: "tor" becomes "%tor%".
            var parametros = new Dictionary<string, object>{{ "@barcode", $"%{barcode}%" }};
            query = query + ";";
            return await _connectionDataBaseAsync.DatatableBDAsync(query, parametros);
    }
}
