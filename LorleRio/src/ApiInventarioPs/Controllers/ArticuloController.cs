/*
 * Exposes article search over HTTP. A POST to api/Articulo binds a Busqueda from the request body
 * and returns the Respuesta that the injected IArticuloService builds for it.
 */
using System.Threading.Tasks;
using LorleRio.Core.Entities.Response;
using LorleRio.Core.Interfaces.IServices;
using Microsoft.AspNetCore.Mvc;

namespace ApiInventarioPs.Controllers;

[ApiController]
[Route("api/[controller]")]
public class ArticuloController : ControllerBase
{
    private readonly IArticuloService _articuloService;

    public ArticuloController(IArticuloService articuloService)
    {
        _articuloService = articuloService;
    }

    [HttpPost]
    public async Task<Respuesta> Post(Busqueda busqueda) => await _articuloService.ObtenerArticulos(busqueda);
}
