/*
 * Builds priced, stocked and grouped Articulo objects from the rows of an article search table.
 * For each row it asks the DevuelvePrecios component for the unit price, then uses the shared
 * database context to look up offer text, warehouse stock, and group and grouping names, loads an
 * optional image, and appends the result. The unit comes from the first row of dtArt when that
 * table has rows, otherwise from the article's own unit with equivalence 1. Both branches then run
 * the same price, offer and stock steps.
 */
using LorleRio.Core.Entities;
using LorleRio.Core.Interfaces;
using LorleRio.Core.Interfaces.IHelper;
using LorleRio.Core.Interfaces.IServices;
using LorleRio.Data;
using PS_ControlPrecios;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Threading.Tasks;

namespace LorleRio.Buisness.Services
{
    public class PrecioService : IPrecioService
    {
        readonly private ConnectionDataBaseContext _connectionDataBaseAsync;

        readonly private IImagenHelper _imagenHelper;

        readonly private Core.DataBaseCatalogoOptions _options;

        public PrecioService(ConnectionDataBaseContext connectionDataBaseAsync, IImagenHelper imageHelper, Core.DataBaseCatalogoOptions options)
        {
            _options = options;
            _connectionDataBaseAsync = connectionDataBaseAsync;
            _imagenHelper = imageHelper;
        }

        /// <summary>
        /// Returns one Articulo per catArt row in the same order, and an empty catArt gives an
        /// empty list. Rows must carry COD1_ART, DES1_ART, ARCHIVO and IMGBIT_ART, and a non-empty
        /// almacen narrows stock to that warehouse.
        /// </summary>
        public async Task<List<Core.Entities.Articulo>> ObtenerArticulosPorPrecios(DataTable catArt, DataTable dtArt, string almacen)
        {
            List<Core.Entities.Articulo> listaArticulos = new List<Core.Entities.Articulo>();
            // One instance serves every row; its price and offer properties are read right after
            // each DevuelvePrecio call.
            DevuelvePrecios precio = new DevuelvePrecios();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            string ssql = "";
            // Customer code starts empty and is passed by reference to each price call, so
            // whatever a call leaves in it carries into the next row.
            string COD_CLI = "";

            ssql = "SELECT * FROM tblCatunidades";
            await _connectionDataBaseAsync.DatatableBDAsync(ssql, null);

            foreach (DataRow rowArt in catArt.Rows)
            {
                Oferta oferta = new Oferta();

                // Unit equivalence used as the stock divisor; it stays 1 unless the chosen unit
                // row supplies another value.
                decimal EQV_UND = 1;

                Core.Entities.Articulo art = new Core.Entities.Articulo();

                // A non-empty dtArt fixes the unit for every article to its first row; otherwise
                // each article's base unit is queried.
                if (dtArt.Rows.Count > 0)
                {
                    // Price is requested for quantity 1 of this article in the dtArt unit.
                    precio.DevuelvePrecio(_connectionDataBaseAsync.ConnectBD, ref COD_CLI,
                                          rowArt["COD1_ART"].ToString(),
                                          1,
                                          dtArt.Rows[0]["COD_UND"].ToString(),
                                          1, 0, false, true);

                    // Prefixing "0" lets an empty cell parse as 0 and leaves real values
                    // unchanged, e.g. "12" becomes "012" = 12 and ".5" becomes "0.5".
                    EQV_UND = Convert.ToDecimal("0" + dtArt.Rows[0]["EQV_UND"].ToString());

                    // With an offer, the offer prices go into Oferta and the article keeps its
                    // pre-offer price, with both registered taxes removed for the net figure; e.g.
                    // 116 before offer with taxes 16 and 0 gives Precio 100 and PrecioConImp 116.
                    if (precio.ArticuloEstaOfertado)
                    {
                        oferta.PrecioOferta = precio.PrecioSinImpuestos;
                        oferta.PrecioOfertaConImp = precio.PrecioConImpuestos;
                        oferta.IdOferta = precio.OfertaAplicada;
                        ssql = @"SELECT DES_OFR FROM tblOfertas WHERE CVE_OFR = @OfertaAplicada";
                        parameters = new Dictionary<string, object>()
                        {
                            { "@OfertaAplicada", precio.OfertaAplicada },
                        };

                        oferta.Descripcion = await _connectionDataBaseAsync.StringValorAsync(ssql, parameters);
                        art.Precio = precio.PrecioAntesDeOferta - precio.ImpuestoRegistrado1 - precio.ImpuestoRegistrado2;
                        art.PrecioConImp = precio.PrecioAntesDeOferta;
                    }
                    else
                    {
                        oferta.PrecioOferta = 0;
                        oferta.PrecioOfertaConImp = 0;
                        art.Precio = precio.PrecioSinImpuestos;
                        art.PrecioConImp = precio.PrecioConImpuestos;
                    }

                    art.Unidad = dtArt.Rows[0]["COD_UND"].ToString();
                    art.Oferta = oferta;

                    // Default stock is the sum over all type-1 warehouses; a non-empty almacen
                    // swaps in the quantity of that single warehouse, still limited to type 1.
                    ssql = @"SELECT SUM(EXI_ALM) FROM tblExiPorAlmacen as a INNER JOIN tblcatalmacenes as b ON a.COD_ALM = b.COD_ALM WHERE b.COD_TIP=1 AND a.COD1_ART = @codigoArt;";
                    parameters = new Dictionary<string, object>()
                    {
                        { "@codigoArt", rowArt["COD1_ART"].ToString() },
                    };
                    if (almacen.Length > 0)
                    {
                        ssql = @"SELECT EXI_ALM FROM tblExiPorAlmacen as a INNER JOIN tblcatalmacenes as b ON a.COD_ALM = b.COD_ALM WHERE b.COD_TIP=1 AND a.COD1_ART = @codigoArt AND a.COD_ALM = @almacen;";
                        parameters.Add("@almacen", almacen);
                    }
                    string existencia = await _connectionDataBaseAsync.StringValorAsync(ssql, parameters);

                    // An empty string result is read as zero stock.
                    decimal existenciasDisponbiles = Convert.ToDecimal(existencia.Length == 0 ? "0" : existencia);

                    //Si son unidades fraccionarias la existencia dependera de la equivalencia
                    existenciasDisponbiles = existenciasDisponbiles / EQV_UND;

                    // Stock is shown in the chosen unit: 25 base units at equivalence 12 gives
                    // 2.0833, shown as 2.083; zero or negative stock shows as "--".
                    art.Existencia = existenciasDisponbiles <= 0 ? "--" : Math.Round(existenciasDisponbiles, 3).ToString();

                }
                else
                {
                    //Consultando que unidades estan disponibles para el articulo
                    ssql = $@"SELECT COD_UND, EQV_UND FROM tblUndCosPreArt 
                            WHERE COD1_ART = @codigoArt AND EQV_UND=1;";
                    parameters = new Dictionary<string, object>()
                    {
                        { "@codigoArt", rowArt["COD1_ART"].ToString() },
                    };
                    // Only units with equivalence 1 are selected, so EQV_UND becomes 1 and the
                    // stock division leaves quantities unchanged; the first such row supplies the
                    // unit.
                    DataTable UndCosPreArt = await _connectionDataBaseAsync.DatatableBDAsync(ssql, parameters);

                    precio.DevuelvePrecio(_connectionDataBaseAsync.ConnectBD, ref COD_CLI,
                                          rowArt["COD1_ART"].ToString(),
                                          1,
                                          UndCosPreArt.Rows[0]["COD_UND"].ToString(),
                                          1, 0, false, true);

                    EQV_UND = Convert.ToDecimal("0" + UndCosPreArt.Rows[0]["EQV_UND"].ToString());

                    if (precio.ArticuloEstaOfertado)
                    {
                        oferta.PrecioOferta = precio.PrecioSinImpuestos;
                        oferta.PrecioOfertaConImp = precio.PrecioConImpuestos;
                        oferta.IdOferta = precio.OfertaAplicada;
                        ssql = @"SELECT DES_OFR FROM tblOfertas WHERE CVE_OFR = @OfertaAplicada ";
                        parameters = new Dictionary<string, object>()
                        {
                            { "@OfertaAplicada", precio.OfertaAplicada },
                        };

                        oferta.Descripcion = await _connectionDataBaseAsync.StringValorAsync(ssql, parameters);
                        art.Precio = precio.PrecioAntesDeOferta - precio.ImpuestoRegistrado1 - precio.ImpuestoRegistrado2;
                        art.PrecioConImp = precio.PrecioAntesDeOferta;
                    }
                    else
                    {
                        // Unlike the dtArt branch, this one also clears the offer id and
                        // description when no offer applies.
                        oferta.IdOferta = "";
                        oferta.Descripcion = "";
                        oferta.PrecioOferta = 0;
                        oferta.PrecioOfertaConImp = 0;
                        art.Precio = precio.PrecioSinImpuestos;
                        art.PrecioConImp = precio.PrecioConImpuestos;
                    }

                    art.Unidad = UndCosPreArt.Rows[0]["COD_UND"].ToString();
                    art.Oferta = oferta;

                    ssql = @"SELECT SUM(EXI_ALM) FROM tblExiPorAlmacen as a INNER JOIN tblcatalmacenes as b ON a.COD_ALM = b.COD_ALM WHERE b.COD_TIP=1 AND a.COD1_ART = @codigoArt;";
                    parameters = new Dictionary<string, object>()
                    {
                        { "@codigoArt", rowArt["COD1_ART"].ToString() },
                    };
                    if (almacen.Length > 0)
                    {
                        ssql = @"SELECT EXI_ALM FROM tblExiPorAlmacen as a INNER JOIN tblcatalmacenes as b ON a.COD_ALM = b.COD_ALM WHERE b.COD_TIP=1 AND a.COD1_ART = @codigoArt AND a.COD_ALM = @almacen;";
                        parameters.Add("@almacen", almacen);
                    }
                    string existencia = await _connectionDataBaseAsync.StringValorAsync(ssql, parameters);

                    decimal existenciasDisponbiles = Convert.ToDecimal(existencia.Length == 0 ? "0" : existencia);

                    //Si son unidades fraccionarias la existencia dependera de la equivalencia
                    existenciasDisponbiles = existenciasDisponbiles / EQV_UND;

                    art.Existencia = existenciasDisponbiles <= 0 ? "--" : Math.Round(existenciasDisponbiles, 3).ToString();
                }

                // Code and description come straight from the search row, whichever branch ran.
                art.Codigo = rowArt["COD1_ART"].ToString();
                art.Descripcion = rowArt["DES1_ART"].ToString();

                // Fetches the article's group and grouping codes with their descriptions, limited
                // to groups 1 and 3.
                ssql = @"SELECT a.COD_GPO, c.DES_GPO, a.COD_AGR, b.DES_AGR FROM tblgpoarticulos as a 
                            INNER JOIN tblCatAgrupacionArt as b ON b.COD_AGR = a.COD_AGR AND b.COD_GPO = a.COD_GPO 
                            INNER JOIN tblAgrupacionArt as c ON c.COD_GPO = a.COD_GPO 
                            WHERE a.COD1_ART = @codigoArt AND a.COD_GPO IN(1,3)";
                parameters = new Dictionary<string, object>()
                {
                    { "@codigoArt", rowArt["COD1_ART"].ToString() },
                };
                DataTable gpoArt = await _connectionDataBaseAsync.DatatableBDAsync(ssql, parameters);

                // Group 1 fills the first group fields and group 3 the second; if several rows
                // share a group, the last one read wins.
                foreach (DataRow gpo in gpoArt.Rows)
                {
                    switch (gpo["COD_GPO"].ToString())
                    {
                        case "1":
                            art.Grupo1 = gpo["COD_GPO"].ToString();
                            art.DescGrupo1 = gpo["DES_GPO"].ToString();

                            art.Agrupacion1 = gpo["COD_AGR"].ToString();
                            art.DescAgrup1 = gpo["DES_AGR"].ToString();
                            break;

                        case "3":
                            art.Grupo2 = gpo["COD_GPO"].ToString();
                            art.DescGrupo2 = gpo["DES_GPO"].ToString();
                            if (gpo["COD_GPO"].ToString() == "3")
                            {
                                art.Agrupacion2 = gpo["COD_AGR"].ToString();
                            }
                            art.DescAgrup2 = gpo["DES_AGR"].ToString();
                            break;
                    }
                }

                // The Imagen app setting is parsed as an integer on every row; 1 loads the picture
                // through the image helper from the row's file and image columns, and any other
                // value leaves it empty.
                if (Convert.ToInt32(ConfigurationSettings.AppSettings["Imagen"].ToString()) == 1)
                {
                    art.ImagenBit = await _imagenHelper.ImagenArt(rowArt["ARCHIVO"].ToString(), rowArt["IMGBIT_ART"].ToString(), rowArt["COD1_ART"].ToString());
                }
                else
                {
                    art.ImagenBit = "";
                }

                listaArticulos.Add(art);
            }

            return listaArticulos;
        }
    }
}
