/*
 * Loads the company record whose COD_EMPRESA is 1 through the shared database context, then copies
 * the first returned row's name, trade name, address, postal code and RFC columns into an Empresa.
 */
using LorleRio.Core;
using LorleRio.Core.Entities;
using LorleRio.Core.Interfaces.IRepositories;
using LorleRio.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace ApiInventarioPs.Data.Repositories
{
    public class EmpresaRepository : IEmpresaRepository
    {
        ConnectionDataBaseContext _context;
        
        public EmpresaRepository(ConnectionDataBaseContext context)
        {
            _context = context;
        }
        public async Task<Empresa> ObtenerInformacionEmpresa()
        {
            string consultaSQL = "SELECT * FROM tblEmpresa WHERE COD_EMPRESA = @idEmpresa;";

            // The key is fixed at 1 and sent as a query parameter, so callers cannot ask for
            // another company.
            var Parametros = new Dictionary<string, object> 
            { 
                { "@idEmpresa", 1 }
            };

            DataTable dataTable = await _context.DatatableBDAsync(consultaSQL, Parametros);


            // Only the first row is read, and an empty result throws when Rows[0] is indexed.
            return new Empresa
            {
                Nombre = dataTable.Rows[0]["NOM_EMP"].ToString(),
                NomComercial = dataTable.Rows[0]["NOM_COM"].ToString(),
                Direccion = dataTable.Rows[0]["DIR1_EMP"].ToString(),
                CP = dataTable.Rows[0]["CP_EMP"].ToString(),
                RFC = dataTable.Rows[0]["RFC1_EMP"].ToString(),
            };
        }
    }
}
