/*
 * Upload contract with the same stream-and-name shape as IFileStorage.SaveFileAsync, also
 * returning a ResponseFile.
 */
using System.IO;
using System.Threading.Tasks;
using LorleRio.Core.Entities.Response;

namespace LorleRio.Core.Interfaces.IServices;

public interface IFileService
{
    Task<ResponseFile> UploadFileAsync(Stream fileStream, string fileName);
}
