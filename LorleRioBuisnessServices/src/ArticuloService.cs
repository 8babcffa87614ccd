/*
 * Runs an article search for a Busqueda request, prices the rows it finds and packs them with
 * company data into one Respuesta. The repository search fills the catArt table, PrecioService
 * turns its rows into Articulo objects, and the code and message fields record what went wrong
 * along the way. Message, code, tables, article list and the response are instance fields, so
 * every call made on the same service object shares them.
 */
using LorleRio.Core.Entities.Response;
using LorleRio.Core.Interfaces.IRepositories;
using LorleRio.Core.Interfaces.IServices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace LorleRio.Buisness.Services
{
    public class ArticuloService : IArticuloService
    {
        private readonly IArticuloRepository _articuloRepository;
        private readonly IEmpresaRepository _empresaRepository;
        private readonly IPrecioService _precioService;

        string mensaje = "";
        /// <summary>
        /// Status copied into Respuesta.Codigo: 0 found, 1 search threw, 2 nothing matched, 9999
        /// company or pricing step threw.
        /// </summary>
        string codigo = "0";
        System.Data.DataTable catArt = new System.Data.DataTable();
        /// <summary>
        /// Never filled in this class, so PrecioService always looks up each article's own unit
        /// instead of using a fixed one.
        /// </summary>
        readonly System.Data.DataTable dtArt = new System.Data.DataTable();
        List<Core.Entities.Articulo> listaArticulos = new List<Core.Entities.Articulo>();

        readonly Respuesta respuesta = new Respuesta();

        public ArticuloService(IArticuloRepository articuloRepository, IEmpresaRepository empresaRepository, IPrecioService precioService)
        {
            _articuloRepository = articuloRepository;
            _empresaRepository = empresaRepository;
            _precioService = precioService;
        }

        public async Task<Respuesta> ObtenerArticulos(Busqueda json)
        {

            // Sets es-MX on the current thread so number parsing and formatting on it follow that
            // culture.
            CultureInfo ci = new CultureInfo("es-MX", false);
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            try
            {
                catArt = await _articuloRepository.BuscarArticulo(json);
            }
            catch (Exception ex)
            {
                mensaje = ex.Message;
                codigo = "1";
            }
            finally
            {
                // Runs even when the search threw; catArt then keeps its previous contents (empty
                // on first use), so the company is still loaded and code 1 with its message stays.
                try
                {
                    respuesta.Empresa = await _empresaRepository.ObtenerInformacionEmpresa();
                    if (catArt.Rows.Count > 0)
                    {
                        listaArticulos = await _precioService.ObtenerArticulosPorPrecios(catArt, dtArt, json.Almacen);
                        respuesta.TotalArticulosEncontrados = listaArticulos.Count;
                    }
                    else if (codigo != "1")
                    {
                        mensaje = "No existe el artículo";
                        codigo = "2";
                        respuesta.TotalArticulosEncontrados = 0;
                    }
                }
                catch (Exception ex)
                {
                    // Replaces any earlier code, including 1 from the search, because the company
                    // or pricing step failed.
                    codigo = "9999";
                    mensaje = "Error: " + ex.Message + " - " + ex.Source;
                }
            }

            respuesta.Codigo = codigo;
            respuesta.Mensaje = mensaje;
            respuesta.Articulos = listaArticulos;
            return respuesta;


        }
        

    }
}
