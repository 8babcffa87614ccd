using System;
using System.IO;
using System.Threading.Tasks;
using LorleRio.Core.Interfaces.IHelper;

namespace LorleRio.Helper;

public class ImagenHelper : IImagenHelper
{
    /// <summary>
    /// Answers the article's image as base64: the IMGBIT_ART text when the row holds one, else the
    /// bytes of the file that ARCHIVO names, else "".
    /// </summary>
    public async Task<string> ImagenArt(string archivo, string imgbit_art, string art)
    {
        if (!string.IsNullOrEmpty(imgbit_art))
        {
            return imgbit_art;
        }

        if (File.Exists(archivo))
        {
            return Convert.ToBase64String(await File.ReadAllBytesAsync(archivo));
        }

        return "";
    }
}
