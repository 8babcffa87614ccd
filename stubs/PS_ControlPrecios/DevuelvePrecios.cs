// Stand-in for the outside price library PS_ControlPrecios, which can't be had here. It prices an
// article from the database that the connection string names: the unit's price in tblUndCosPreArt,
// the article's tax rates in tblCatArticulos and its offer, if any, in tblOfertas.
using System;
using System.Data.Common;
using System.Data.Odbc;
using MySql.Data.MySqlClient;

namespace PS_ControlPrecios;

public class DevuelvePrecios
{
    public bool ArticuloEstaOfertado { get; private set; }
    public decimal PrecioSinImpuestos { get; private set; }
    public decimal PrecioConImpuestos { get; private set; }
    public decimal PrecioAntesDeOferta { get; private set; }
    public decimal ImpuestoRegistrado1 { get; private set; }
    public decimal ImpuestoRegistrado2 { get; private set; }
    public string OfertaAplicada { get; private set; } = "";

    public void DevuelvePrecio(string conexion, ref string cliente, string articulo, decimal cantidad, string unidad,
                               int listaPrecios, int valorAdicional, bool opcion1, bool opcion2)
    {
        // A DSN string goes through ODBC, any other through MySql.Data; both take positional ? markers.
        using DbConnection cxn = conexion.StartsWith("DSN", StringComparison.OrdinalIgnoreCase)
            ? new OdbcConnection(conexion)
            : new MySqlConnection(conexion);
        cxn.Open();

        var precioBase = Decimal(Fila(cxn, "SELECT PRE_UND FROM tblUndCosPreArt WHERE COD1_ART = ? AND COD_UND = ?", articulo, unidad), 0);
        var tasas = Fila(cxn, "SELECT IMP1_ART, IMP2_ART FROM tblCatArticulos WHERE COD1_ART = ?", articulo);
        var tasa1 = Decimal(tasas, 0);
        var tasa2 = Decimal(tasas, 1);
        var oferta = Fila(cxn, "SELECT CVE_OFR, PRE_OFR FROM tblOfertas WHERE COD1_ART = ?", articulo);

        ImpuestoRegistrado1 = precioBase * tasa1 / 100;
        ImpuestoRegistrado2 = precioBase * tasa2 / 100;
        PrecioAntesDeOferta = precioBase + ImpuestoRegistrado1 + ImpuestoRegistrado2;
        ArticuloEstaOfertado = oferta != null;
        OfertaAplicada = oferta == null ? "" : oferta[0].ToString();
        PrecioSinImpuestos = oferta == null ? precioBase : Decimal(oferta, 1);
        PrecioConImpuestos = PrecioSinImpuestos + PrecioSinImpuestos * (tasa1 + tasa2) / 100;
    }

    private static object[] Fila(DbConnection cxn, string sql, params object[] valores)
    {
        using var comando = cxn.CreateCommand();
        comando.CommandText = sql;
        foreach (var valor in valores)
        {
            var parametro = comando.CreateParameter();
            parametro.Value = valor;
            comando.Parameters.Add(parametro);
        }

        using var lector = comando.ExecuteReader();
        if (!lector.Read())
        {
            return null;
        }

        var fila = new object[lector.FieldCount];
        lector.GetValues(fila);
        return fila;
    }

    private static decimal Decimal(object[] fila, int columna) =>
        fila == null || fila[columna] is DBNull ? 0 : Convert.ToDecimal(fila[columna]);
}
