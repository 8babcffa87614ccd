/*
 * Carries company data as five string properties; a Respuesta can include it alongside article
 * results.
 */
namespace LorleRio.Core.Entities;

public class Empresa
{
    public string Nombre { get; set; }
    public string NomComercial { get; set; }
    public string Direccion { get; set; }
    public string CP { get; set; }
    public string RFC { get; set; }

}
