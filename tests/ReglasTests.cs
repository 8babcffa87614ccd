/*
 * Checks the search, price, stock, error-code, connection and storage rules against a live
 * database. Each test seeds only the rows it needs through the base class helpers. It then goes
 * either through the HTTP endpoint or straight to a resolved repository, context or storage.
 */
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LorleRio.Core.Entities.Response;
using LorleRio.Core.Enum;
using LorleRio.Core.Interfaces.IRepositories;
using LorleRio.Data;
using Microsoft.AspNetCore.Mvc.Testing;
using MySql.Data.MySqlClient;
using Xunit;

namespace LorleRio.Tests;

public class ReglasTests : PruebaBaseDatos
{
    public ReglasTests(WebApplicationFactory<Program> programa) : base(programa)
    {
    }

    /// <summary>
    /// Seeds four articles. S1 has a 1 in the fifth column where the others have 0, T2 sits in
    /// warehouse type 2, A10's unit carries A100 as a second code, and A100 has the extra code X-7.
    /// The expected codes are compared sorted and comma-joined.
    /// </summary>
    [Theory]
    [InlineData("A100", TiposBusqueda.Codigo, true, "A10")] // the barcode A100 of A10 wins over the code A100
    [InlineData("A10", TiposBusqueda.Codigo, true, "A10")]
    [InlineData("A10", TiposBusqueda.Codigo, false, "A10,A100")]
    [InlineData("X-7", TiposBusqueda.Codigo, true, "A100")]
    [InlineData("arti", TiposBusqueda.Descripcion, true, "A10")]
    [InlineData("", TiposBusqueda.Codigo, true, "A10,A100")] // neither the service S1 nor T2 of type 2
    public async Task BuscarArticulo_sigue_el_orden_de_busqueda(string articulo, TiposBusqueda tipo, bool exacta, string codigos)
    {
        await Insertar("tblCatArticulos", "A10", "Martillo", "", "", 0, 16, 0);
        await Insertar("tblCatArticulos", "A100", "Clavo", "", "", 0, 16, 0);
        await Insertar("tblCatArticulos", "S1", "Servicio de afilado", "", "", 1, 16, 0);
        await Insertar("tblCatArticulos", "T2", "Taladro", "", "", 0, 16, 0);
        await Insertar("tblArtTiposAlmacen", "A10", 1);
        await Insertar("tblArtTiposAlmacen", "A100", 1);
        await Insertar("tblArtTiposAlmacen", "S1", 1);
        await Insertar("tblArtTiposAlmacen", "T2", 2);
        await Insertar("tblUndCosPreArt", "A10", "PZA", 1, "A100", 100);
        await Insertar("tblCodArticuloExtra", "A100", "X-7");

        // Calls the repository directly, so the result is the raw DataTable rather than the mapped
        // response.
        var tabla = await Servicio<IArticuloRepository>().BuscarArticulo(
            new Busqueda { Articulo = articulo, TipoBusqueda = tipo, BusquedaExacta = exacta });

        var encontrados = tabla.Rows.Cast<DataRow>().Select(fila => fila["COD1_ART"].ToString()).OrderBy(c => c);
        Assert.Equal(codigos, string.Join(",", encontrados));
    }

    [Fact]
    public async Task Precios_ofertas_y_grupos()
    {
        // P1 has a base of 100 with taxes of 16 and 4, which gives 100 + 16 + 4 = 120, and its
        // offer price of 50 with the same 20 percent gives 60. P2 is 10 plus 16 percent, which is
        // 11.6, and with no offer its Oferta fields come back empty and zero.
        await Insertar("tblCatArticulos", "P1", "Martillo", "", "", 0, 16, 4);
        await Insertar("tblCatArticulos", "P2", "Clavo", "", "", 0, 16, 0);
        await Insertar("tblArtTiposAlmacen", "P1", 1);
        await Insertar("tblArtTiposAlmacen", "P2", 1);
        await Insertar("tblUndCosPreArt", "P1", "PZA", 1, "", 100);
        await Insertar("tblUndCosPreArt", "P2", "KG", 1, "", 10);
        await Insertar("tblOfertas", "OF1", "Promo", "P1", 50);
        // P1 belongs to groups 1 and 3, and each group code and group number has its own
        // description. The test expects group 1 in the first slot and group 3 in the second.
        await Insertar("tblgpoarticulos", "P1", 1, "HER");
        await Insertar("tblgpoarticulos", "P1", 3, "ACE");
        await Insertar("tblCatAgrupacionArt", 1, "HER", "Herramienta");
        await Insertar("tblCatAgrupacionArt", 3, "ACE", "Acero");
        await Insertar("tblAgrupacionArt", 1, "Familia");
        await Insertar("tblAgrupacionArt", 3, "Material");

        var articulos = (await Buscar(new Busqueda { Articulo = "" })).Articulos.OrderBy(a => a.Codigo).ToList();

        var ofertado = articulos[0];
        Assert.Equal((100m, 120m), (ofertado.Precio, ofertado.PrecioConImp));
        Assert.Equal(("OF1", "Promo", 50m, 60m), (ofertado.Oferta.IdOferta, ofertado.Oferta.Descripcion,
            ofertado.Oferta.PrecioOferta, ofertado.Oferta.PrecioOfertaConImp));
        Assert.Equal(("1", "Familia", "HER", "Herramienta"), (ofertado.Grupo1, ofertado.DescGrupo1, ofertado.Agrupacion1, ofertado.DescAgrup1));
        Assert.Equal(("3", "Material", "ACE", "Acero"), (ofertado.Grupo2, ofertado.DescGrupo2, ofertado.Agrupacion2, ofertado.DescAgrup2));
        var sinOferta = articulos[1];
        Assert.Equal((10m, 11.6m), (sinOferta.Precio, sinOferta.PrecioConImp));
        Assert.Equal(("", "", 0m, 0m), (sinOferta.Oferta.IdOferta, sinOferta.Oferta.Descripcion,
            sinOferta.Oferta.PrecioOferta, sinOferta.Oferta.PrecioOfertaConImp));
    }

    [Theory]
    [InlineData("", "5", "--", "3.142")] // the sum over the warehouses of type 1
    [InlineData("02", "3", "--", "--")]
    public async Task Existencias_de_un_almacen_o_la_suma(string almacen, string e1, string e2, string e3)
    {
        // Warehouses 01 and 02 are type 1, and 03 is type 2. With no warehouse given, E1 sums 2 +
        // 3 = 5 and leaves out the 10 in 03; with warehouse 02 it shows 3. E2 has no stock row and
        // E3 has none in 02, so both show "--", and 3.14159 is shown with three decimals.
        await Insertar("tblcatalmacenes", "01", 1);
        await Insertar("tblcatalmacenes", "02", 1);
        await Insertar("tblcatalmacenes", "03", 2);
        foreach (var codigo in new[] { "E1", "E2", "E3" })
        {
            await Insertar("tblCatArticulos", codigo, "Articulo " + codigo, "", "", 0, 0, 0);
            await Insertar("tblArtTiposAlmacen", codigo, 1);
            await Insertar("tblUndCosPreArt", codigo, "PZA", 1, "", 1);
        }
        await Insertar("tblExiPorAlmacen", "01", "E1", 2);
        await Insertar("tblExiPorAlmacen", "02", "E1", 3);
        await Insertar("tblExiPorAlmacen", "03", "E1", 10);
        await Insertar("tblExiPorAlmacen", "01", "E3", 3.14159m);

        var articulos = (await Buscar(new Busqueda { Articulo = "", Almacen = almacen })).Articulos.OrderBy(a => a.Codigo);

        Assert.Equal(new[] { e1, e2, e3 }, articulos.Select(a => a.Existencia));
    }

    [Fact]
    public async Task Codigos_de_articulo_inexistente_y_sin_unidad_base()
    {
        await Insertar("tblCatArticulos", "N1", "Cable", "", "", 0, 16, 0);
        await Insertar("tblArtTiposAlmacen", "N1", 1);
        // N1's only unit has a factor of 50 rather than 1, which the test expects to answer code
        // 9999. An unknown article answers code 2.
        await Insertar("tblUndCosPreArt", "N1", "ROLLO", 50, "", 500);

        var inexistente = await Buscar(new Busqueda { Articulo = "NADA" });
        Assert.Equal(("2", "No existe el artículo"), (inexistente.Codigo, inexistente.Mensaje));
        Assert.Equal("9999", (await Buscar(new Busqueda { Articulo = "N1" })).Codigo);
    }

    [Fact]
    public async Task TestConexion_abre_la_base_en_dos_contextos_a_la_vez()
    {
        // With no pooled connection left, each open waits on the server, so the two overlap.
        MySqlConnection.ClearAllPools();
        // The contexts are built directly, not from the container, so each one opens its own
        // connection.
        var contextos = new[] { new ConnectionDataBaseContext(), new ConnectionDataBaseContext() };
        var pruebas = await Task.WhenAll(contextos.Select(contexto => contexto.TestConexion()));

        Assert.Equal(new[] { "S", "S" }, pruebas);
    }

    [Fact]
    public async Task Archivo_que_sale_de_Inventario_no_se_escribe()
    {
        // A name with ../ points outside the storage folder. The storage must answer code 1 and
        // leave no x.txt in the storage root.
        var respuesta = await Servicio<IFileStorage>().SaveFileAsync(new MemoryStream(Encoding.UTF8.GetBytes("x")), "../x.txt");

        Assert.Equal(1, respuesta.Code);
        Assert.False(File.Exists(Path.Combine(ConfigurationManager.AppSettings["FileStorage:Path"], "x.txt")));
    }
}
