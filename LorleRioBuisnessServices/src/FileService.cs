/*
 * Saves an uploaded stream under the given file name by handing both straight to the injected file
 * storage, which returns the ResponseFile.
 */
using LorleRio.Core.Entities.Response;
using LorleRio.Core.Interfaces.IRepositories;
using LorleRio.Core.Interfaces.IServices;
using System.IO;
using System.Threading.Tasks;

namespace LorleRio.Buisness.Services
{
    public class FileService : IFileService
    {
        private readonly IFileStorage _fileStorage;

        public FileService(IFileStorage fileStorage)
        {
            _fileStorage = fileStorage;
        }

        public async Task<ResponseFile> UploadFileAsync(Stream fileStream, string fileName) => await _fileStorage.SaveFileAsync(fileStream, fileName);
    }

}
