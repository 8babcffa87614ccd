/*
 * Search reply with a code, a message, the found-article count, and optional company data and
 * article list.
 */
using System.Collections.Generic;

namespace LorleRio.Core.Entities.Response;

public class Respuesta
{   public string Codigo { get; set; }
    public string Mensaje { get; set; }
    public int TotalArticulosEncontrados { get; set; }
    public Empresa? Empresa { get; set; }
    public List<Articulo> ? Articulos { get; set; }
    
}
