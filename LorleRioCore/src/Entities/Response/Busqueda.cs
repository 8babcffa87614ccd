/*
 * Search request: optional warehouse and article text, whether to match by code or description,
 * and exact matching by default.
 */
using LorleRio.Core.Enum;

namespace LorleRio.Core.Entities.Response;

public class Busqueda
{
    public string? Almacen { get; set; } = string.Empty;
    public string? Articulo { get; set; }
    public TiposBusqueda TipoBusqueda { get; set; }
    public bool BusquedaExacta { get; set; } = true;
}
