/*
 * Writes an uploaded stream into an "Inventario" folder under a configured storage root and
 * reports the result as a ResponseFile instead of throwing: Code 0 on success, Code 1 with the
 * exception message on any failure.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LorleRio.Core.Entities.Response;
using LorleRio.Core.Interfaces.IRepositories;

namespace LorleRio.Data.Repositories;

public class FileStorage: IFileStorage
{
    private readonly string _storagePath;

    public FileStorage() {
        // A missing "FileStorage:Path" setting falls back to the fixed default folder.
        _storagePath = System.Configuration.ConfigurationSettings.AppSettings["FileStorage:Path"] ?? @"C:\Sampleco Apps\Temp";
    }

    public async Task<ResponseFile> SaveFileAsync(Stream fileStream, string fileName)
    {   
        try
        {
            var folderSave = Path.Combine(_storagePath, $@"Inventario"); 
            if (!Directory.Exists(folderSave))
            {
                Directory.CreateDirectory(folderSave);
            }
          
            var carpetaCompleta = Path.GetFullPath(folderSave);
            var prefijoCarpeta = carpetaCompleta.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? carpetaCompleta
                : carpetaCompleta + Path.DirectorySeparatorChar;
            var filePath = Path.GetFullPath(Path.Combine(carpetaCompleta, fileName));
            // The prefix ends in a separator, so a name resolving to a parent via ".." or to a
            // sibling such as "Inventario2" fails this check and ends as a Code 1 response.
            if (!filePath.StartsWith(prefijoCarpeta, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Nombre de archivo no válido.");
            }
            
            // Asegurarse de que el stream esté en la posición correcta
            fileStream.Position = 0;
            
            // The source was rewound to position 0 above, so it must be seekable; FileMode.Create
            // replaces any existing file of the same name.
            using (var fileStreamOutput = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                // Copiar el stream del archivo al FileStream
                await fileStream.CopyToAsync(fileStreamOutput);
            }
            return new ResponseFile { Code = 0, Message = "Archivo subido con exito" };
        }
        catch (Exception e)
        {
            return new ResponseFile { Code = 1, Message = $"Fallo al subir archivo: {e.Message}" };
        }
    }
}
