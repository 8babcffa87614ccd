/*
 * Holds an offer attached to an Articulo: its id, description and two decimal prices.
 */
namespace LorleRio.Core.Entities;

public class Oferta
{
    public string IdOferta { get; set; }
    public string Descripcion { get; set; }
    public decimal PrecioOferta { get; set; }
    public decimal PrecioOfertaConImp { get; set; }

}
