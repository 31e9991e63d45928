/*
 * File facts shared by a product's RFA, RVT and SKP graphics.
 */
using System;

namespace PELRIMEX.Core.Entities
{
    public interface IPRODUCT_GRAPHIC : IIDSEntity
    {
        IPRODUCT Product { get; }
        string Filename { get; }
        long FileSize { get; }
        DateTime FileDateUTC { get; }
    }
}
