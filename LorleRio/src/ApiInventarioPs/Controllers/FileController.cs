/*
 * Accepts one uploaded file as a POST to api/File. It passes the file's content stream and client
 * file name to IFileService and returns that service's ResponseFile.
 */
using System.Threading.Tasks;
using LorleRio.Core.Entities.Response;
using LorleRio.Core.Interfaces.IServices;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace ApiInventarioPs.Controllers;

[ApiController]
[Route("api/[controller]")]
public class FileController : ControllerBase
{
    private readonly IFileService _fileService;

    public FileController(IFileService fileService)
    {
        _fileService = fileService;
    }

    [HttpPost]
    public async Task<ResponseFile> Post(IFormFile file)
    {
        // The stream is disposed only after the awaited upload finishes, so the service always
        // reads an open stream.
        using var stream = file.OpenReadStream();
        return await _fileService.UploadFileAsync(stream, file.FileName);
    }
}
