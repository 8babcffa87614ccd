/*
 * Service contract that asynchronously turns a Busqueda into a complete Respuesta.
 */
using System.Threading.Tasks;
using LorleRio.Core.Entities.Response;

namespace LorleRio.Core.Interfaces.IServices;

public interface IArticuloService
{
    Task<Respuesta> ObtenerArticulos(Busqueda json);
}
