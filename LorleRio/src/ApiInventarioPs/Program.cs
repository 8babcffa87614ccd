/*
 * Starts the web API. It registers the ODBC and SQL Server provider factories, wires each
 * repository, helper and service to its interface with one instance per request, and maps the
 * attribute-routed controllers.
 */
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using ApiInventarioPs.Data.Repositories;
using LorleRio.Buisness.Services;
using LorleRio.Core;
using LorleRio.Core.Interfaces.IHelper;
using LorleRio.Core.Interfaces.IRepositories;
using LorleRio.Core.Interfaces.IServices;
using LorleRio.Data;
using LorleRio.Data.Repositories;
using LorleRio.Helper;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

// ConnectionDataBaseContext asks DbProviderFactories for these names, which .NET does not register.
DbProviderFactories.RegisterFactory("System.Data.Odbc", OdbcFactory.Instance);
DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlClientFactory.Instance);

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers();
// Scoped, so there is one context per request, shared by whatever that request resolves that
// depends on it.
builder.Services.AddScoped<ConnectionDataBaseContext>();
builder.Services.AddScoped<IArticuloRepository, ArticuloRepository>();
builder.Services.AddScoped<IEmpresaRepository, EmpresaRepository>();
builder.Services.AddScoped<IFileStorage, FileStorage>();
builder.Services.AddScoped<IImagenHelper, ImagenHelper>();
builder.Services.AddScoped<IPrecioService, PrecioService>();
builder.Services.AddScoped<IArticuloService, ArticuloService>();
builder.Services.AddScoped<IFileService, FileService>();
// One options object for the whole process, built with its default values.
builder.Services.AddSingleton(new DataBaseCatalogoOptions());

var app = builder.Build();
app.MapControllers();
app.Run();
