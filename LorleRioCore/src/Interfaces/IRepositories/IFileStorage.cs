/*
 * Storage contract that saves a stream under a given file name and reports the outcome as a
 * ResponseFile.
 */
using System.IO;
using System.Threading.Tasks;
using LorleRio.Core.Entities.Response;

namespace LorleRio.Core.Interfaces.IRepositories;

public interface IFileStorage
{
    Task<ResponseFile> SaveFileAsync(Stream fileStream, string fileName);
}
