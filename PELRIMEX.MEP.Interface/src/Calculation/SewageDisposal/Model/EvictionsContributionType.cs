/*
 * Building categories used for contributions, implicitly numbered 0 to 12 in declaration order,
 * each shown through a Portuguese Description label. The three residence standards come first,
 * followed by hotel, temporary lodging, factory, office, public buildings, schools, bars,
 * restaurants, cinemas and public restrooms.
 */
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    public enum EvictionsContributionType
    {
        // HACK - Não se podem utilizar acentos nos identificadores!
        // HACK - You can not use accents on the identifiers!
        [Description("Residência padrão alto")]
        HIGH_STANDARD_RESIDENCE,
        [Description("Residência padrão médio")]
        MEAN_STANDARD_RESIDENCE,
        [Description("Residência padrão baixo")]
        LOW_STANDARD_RESIDENCE,
        [Description("Hotel (exceto lavanderia e cozinha)")]
        HOTEL,
        [Description("Alojamento provisório")]
        ACCOMMODATION,
        [Description("Fabrica em geral")]
        FACTORY,
        [Description("Escritório")]
        OFFICE,
        [Description("Edifícios públicos ou comerciais")]
        PUBLIC_BUILDING,
        [Description("Escolas (externatos) e locais de longa permanência")]
        SCHOOL,
        [Description("Bares")]
        BAR,
        [Description("Restaurantes e similares")]
        RESTAURANT,
        [Description("Cinemas, teatros, e locais de curta permanência")]
        CINEMA,
        /// <summary>
        /// PUBLIC_BATHROOM is 12, the last value; since numbering is implicit, inserting an entry
        /// above it renumbers everything after the insertion point.
        /// </summary>
        [Description("Sanitários públicos de acesso aberto ao público")]
        PUBLIC_BATHROOM
    }
}
