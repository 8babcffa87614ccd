/*
 * Pricing contract that takes two article DataTables plus a warehouse code and builds the
 * resulting list of Articulo objects.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRio.Core.Entities;
using System.Data;

namespace LorleRio.Core.Interfaces.IServices;

public interface IPrecioService
{
    Task<List<Articulo>> ObtenerArticulosPorPrecios(DataTable catArt, DataTable dtArt, string almacen);
}
