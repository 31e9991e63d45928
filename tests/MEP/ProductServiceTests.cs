/*
 * Tests the static product service, which keeps its state between calls. Cached products and
 * suggested products are stored under a line key and inserted into the current product view. A
 * part-number lookup is checked, and the view's styles are filtered by entity type and then by
 * nominal diameter. Each test calls Initialize first, because the service's state outlives a
 * single test.
 */
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.MEP.Interface;
using Xunit;

namespace PELRIMEX.Tests.MEP
{
    public class ProductServiceTests
    {
        /// <summary>
        /// Only the part number and the category are set, since these are the only fields the
        /// checks use.
        /// </summary>
        private static ProductProxy Product(string sPartNumber, string sCategory)
        {
            return new ProductProxy { PartNumber = sPartNumber, Category = sCategory };
        }

        /// <summary>
        /// The sHasID property holding "1" marks which entity type the style serves, and
        /// nominal_Diameter lists its sizes. The test filters with "NOMINAL_DIAMETER", so the
        /// property is found regardless of case.
        /// </summary>
        private static StyleProxy Style(string sName, string sHasID, params string[] diameters)
        {
            var style = new StyleProxy(new LineProxy()) { Name = sName };
            style.Properties.Add(new PropertyProxy { ID = sHasID, Value = "1" });
            var diameter = new PropertyProxy { ID = "nominal_Diameter" };
            diameter.Values.AddRange(diameters);
            style.Properties.Add(diameter);
            return style;
        }

        [Fact]
        public void CachedProducts_GoInByCategoryWithSuggestionsOnTop()
        {
            ProductService.Initialize();
            ProductService.AddCacheProduct("L_1_25", "T-25", Product("T-25", "Tee"));
            ProductService.AddCacheProduct("L_1_25", "E-25", Product("E-25", "Elbow"));
            ProductService.AddCacheSuggestedProducts("L_1_25", "S-25", Product("S-25", "Tee"));

            // Suggestions come first, then the plain products by category, so Elbow comes before
            // Tee even though the Tee was cached first.
            ProductService.InsertCacheProducts("L_1_25");

            Assert.Equal(new[] { "S-25", "E-25", "T-25" }, ProductService.CurrentProductView.Products.Select(p => p.PartNumber));
            // The count covers the two plain products only, not the suggestion.
            Assert.Equal(2, ProductService.CountCacheProducts("L_1_25"));
            // The lookup with "t-25" finds "T-25", so matching ignores case.
            Assert.Equal("T-25", ProductService.FindProductByPartNumber("t-25").PartNumber);

            // Without its suggestions the key still exists and gives the plain products only.
            ProductService.ClearCacheSuggestedProducts("L_1_25");
            // The view is emptied first so the next check sees only what the second insert adds.
            ProductService.ClearProducts();
            ProductService.InsertCacheProducts("L_1_25");
            Assert.Equal(new[] { "E-25", "T-25" }, ProductService.CurrentProductView.Products.Select(p => p.PartNumber));
            Assert.True(ProductService.ExistCacheProduct("L_1_25"));
            Assert.False(ProductService.ExistCacheProduct("L_1_32"));
        }

        [Fact]
        public void Styles_FilterByEntityTypeThenDiameter()
        {
            ProductService.Initialize();
            ProductService.CurrentProductView.Styles = new List<StyleProxy>
            {
                Style("Pipe20-25", "hasPipe", "20", "25"), Style("Pipe32", "hasPipe", "32"), Style("Fitting25", "hasFitting", "25")
            };

            // kPipingPipe keeps the styles flagged hasPipe; Fitting25 carries only hasFitting and
            // drops out.
            ProductService.FilterStylesByEntityType((int)EntityType.kPipingPipe);
            Assert.Equal(new[] { "Pipe20-25", "Pipe32" }, ProductService.CurrentProductView.Styles.Select(s => s.Name));

            // The diameter filter applies to the already filtered list: "25" is in Pipe20-25's
            // list and not in Pipe32's.
            ProductService.DiameterFilter = "25";
            ProductService.FilterStylesByDiameter("NOMINAL_DIAMETER");
            Assert.Equal(new[] { "Pipe20-25" }, ProductService.CurrentProductView.Styles.Select(s => s.Name));

            // An entity type without a Has flag leaves no style.
            ProductService.FilterStylesByEntityType((int)EntityType.kPipingNone);
            Assert.Empty(ProductService.CurrentProductView.Styles);
        }
    }
}
