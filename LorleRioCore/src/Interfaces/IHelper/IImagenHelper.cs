/*
 * Contract for asynchronously building an article's image string from three string arguments.
 */
using System.Threading.Tasks;

namespace LorleRio.Core.Interfaces.IHelper;

public interface IImagenHelper
{
    Task<string> ImagenArt(string archivo, string imgbit_art, string art);
}
