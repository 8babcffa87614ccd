/*
 * Base class for the database-backed tests. It runs the real program through WebApplicationFactory
 * and, before every test, wipes the listed MySQL tables and reinserts company 1. It also offers
 * helpers to insert rows positionally, call the article endpoint and resolve services.
 */
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using LorleRio.Core.Entities.Response;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorleRio.Tests;

/// <summary>
/// Each test starts on the program as it starts, on empty tables but for company 1, and puts in
/// the rows it needs.
/// </summary>
public abstract class PruebaBaseDatos : IClassFixture<WebApplicationFactory<Program>>, IAsyncLifetime
{
    /// <summary>
    /// These tables are emptied in this order before each test. tblEmpresa comes last in the list
    /// and is then refilled by InitializeAsync.
    /// </summary>
    private static readonly string[] Tablas =
    {
        "tblCatArticulos", "tblArtTiposAlmacen", "tblUndCosPreArt", "tblCodArticuloExtra", "tblcatalmacenes",
        "tblExiPorAlmacen", "tblOfertas", "tblCatunidades", "tblgpoarticulos", "tblCatAgrupacionArt",
        "tblAgrupacionArt", "tblEmpresa",
    };

    protected readonly WebApplicationFactory<Program> Programa;

    protected PruebaBaseDatos(WebApplicationFactory<Program> programa)
    {
        Programa = programa;
    }

    public async Task InitializeAsync()
    {
        foreach (var tabla in Tablas)
        {
            await Ejecutar($"DELETE FROM {tabla}");
        }
        await Insertar("tblEmpresa", 1, "Ferretera SA", "Ferre", "Calle 1", "01000", "FER010101AAA");
    }

    public Task DisposeAsync() => Task.CompletedTask;

    protected static Task Insertar(string tabla, params object[] valores) =>
        Ejecutar($"INSERT INTO {tabla} VALUES ({string.Join(", ", valores.Select((_, i) => "@p" + i))})", valores);

    private static async Task Ejecutar(string sql, params object[] valores)
    {
        // Each statement gets a fresh connection, read from the connStringMySQL app setting.
        using var conexion = new MySqlConnection(ConfigurationManager.AppSettings["connStringMySQL"]);
        await conexion.OpenAsync();
        using var comando = new MySqlCommand(sql, conexion);
        for (var i = 0; i < valores.Length; i++)
        {
            comando.Parameters.AddWithValue("@p" + i, valores[i]);
        }
        await comando.ExecuteNonQueryAsync();
    }

    protected async Task<Respuesta> Buscar(Busqueda busqueda)
    {
        var respuesta = await Programa.CreateClient().PostAsJsonAsync("api/Articulo", busqueda);
        return await respuesta.Content.ReadFromJsonAsync<Respuesta>();
    }

    /// <summary>
    /// Each call opens a new DI scope, so scoped services come out as fresh instances.
    /// </summary>
    protected T Servicio<T>() => Programa.Services.CreateScope().ServiceProvider.GetRequiredService<T>();
}
