/*
 * Describes one catalog article returned to callers: code, description, unit, two decimal prices,
 * stock as text, two group/grouping levels with descriptions, an offer and image data.
 */
namespace LorleRio.Core.Entities;

public class Articulo
{
    public string Codigo { get; set; }
    public string Descripcion { get; set; }
    public string Unidad { get; set; }
    public decimal Precio { get; set; }
    public decimal PrecioConImp { get; set; }
    public string Existencia { get; set; }
    public string Grupo1 { get; set; }
    public string DescGrupo1 { get; set; }
    public string Agrupacion1 { get; set; }
    public string DescAgrup1 { get; set; }
    public string Grupo2 { get; set; }
    public string DescGrupo2 { get; set; }
    public string Agrupacion2 { get; set; }
    public string DescAgrup2 { get; set; }
    /// <summary>
    /// Oferta is a reference type, so it stays null unless an offer is assigned.
    /// </summary>
    public Oferta Oferta { get; set; }
    public string ImagenBit { get; set; }
}
