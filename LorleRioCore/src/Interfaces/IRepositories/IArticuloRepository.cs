/*
 * Data-access contract: BuscarArticulo runs a Busqueda and returns rows as a DataTable, and
 * TipoMercancia takes such a table and returns another.
 */
using System.Data;
using System.Threading.Tasks;
using LorleRio.Core.Entities.Response;

namespace LorleRio.Core.Interfaces.IRepositories;

public interface IArticuloRepository
{
    Task<DataTable> BuscarArticulo(Busqueda search);
    Task<DataTable> TipoMercancia(DataTable catArt);
}
