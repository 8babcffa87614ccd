/*
 * Lists the two ways a Busqueda can match articles, each with a readable Description; Codigo is
 * value 0, so a new Busqueda searches by code.
 */
using System;
using System.ComponentModel;

namespace LorleRio.Core.Enum;

public enum TiposBusqueda
{
    [Description("Búsqueda por codigo del articulo")]
    Codigo,
    [Description("Búsqueda por Descripcion del articulo")]
    Descripcion,
}
