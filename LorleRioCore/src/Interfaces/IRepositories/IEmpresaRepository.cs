/*
 * Contract for asynchronously loading the Empresa data that a Respuesta can carry.
 */
using System.Threading.Tasks;
using LorleRio.Core.Entities;

namespace LorleRio.Core.Interfaces.IRepositories;

public interface IEmpresaRepository
{
    Task<Empresa> ObtenerInformacionEmpresa();
}
