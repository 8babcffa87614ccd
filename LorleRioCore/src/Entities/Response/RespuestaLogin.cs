/*
 * Login reply with an integer code and a message that defaults to empty.
 */
namespace LorleRio.Core.Entities.Response;

public class RespuestaLogin
{
    public int Codigo { get; set; }
    public string Mensaje { get; set; } = string.Empty;
}
