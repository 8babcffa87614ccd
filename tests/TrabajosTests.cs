/*
 * End-to-end tests through the HTTP endpoints. One test seeds an article with an image file, a
 * price, a warehouse and a stock row, then checks the full search response. The other uploads a
 * multipart file and checks its bytes on disk.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using LorleRio.Core.Entities.Response;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace LorleRio.Tests;

public class TrabajosTests : PruebaBaseDatos
{
    public TrabajosTests(WebApplicationFactory<Program> programa) : base(programa)
    {
    }

    [Fact]
    public async Task BuscarArticulo_responde_su_precio_existencia_imagen_y_la_empresa()
    {
        var imagen = Path.GetTempFileName();
        await File.WriteAllBytesAsync(imagen, new byte[] { 1, 2, 3, 250 });
        // The image column holds the temp file path and the base64 column is empty, so the image
        // must come from the file's bytes.
        await Insertar("tblCatArticulos", "7501", "Martillo", imagen, "", 0, 16, 0);
        await Insertar("tblArtTiposAlmacen", "7501", 1);
        await Insertar("tblUndCosPreArt", "7501", "PZA", 1, "", 100);
        await Insertar("tblcatalmacenes", "01", 1);
        await Insertar("tblExiPorAlmacen", "01", "7501", 4);

        // Console output is captured so the test can check that no connection string password is
        // written during the request.
        var consola = new StringWriter();
        Console.SetOut(consola);
        var respuesta = await Buscar(new Busqueda { Articulo = "7501", Almacen = "" });

        Assert.Equal("0", respuesta.Codigo);
        Assert.DoesNotContain("Password=lorlerio", consola.ToString());
        Assert.Equal("Ferretera SA", respuesta.Empresa.Nombre);
        var articulo = Assert.Single(respuesta.Articulos);
        Assert.Equal("Martillo", articulo.Descripcion);
        Assert.Equal("PZA", articulo.Unidad);
        Assert.Equal(100m, articulo.Precio);
        // 100 plus 16 percent tax is 116.
        Assert.Equal(116m, articulo.PrecioConImp);
        Assert.Equal("4", articulo.Existencia);
        Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2, 3, 250 }), articulo.ImagenBit);
    }

    [Fact]
    public async Task SubirArchivo_guarda_sus_bytes_en_Inventario()
    {
        var bytes = new byte[] { 10, 20, 30 };
        // The form field is named file to match the controller's IFormFile parameter.
        var formulario = new MultipartFormDataContent { { new ByteArrayContent(bytes), "file", "subida.bin" } };

        var respuesta = await Programa.CreateClient().PostAsync("api/File", formulario);

        Assert.Equal(0, (await respuesta.Content.ReadFromJsonAsync<ResponseFile>()).Code);
        // The file is expected under an Inventario subfolder of the configured storage path,
        // keeping the client's file name.
        var guardado = Path.Combine(ConfigurationManager.AppSettings["FileStorage:Path"], "Inventario", "subida.bin");
        Assert.Equal(bytes, await File.ReadAllBytesAsync(guardado));
    }
}
