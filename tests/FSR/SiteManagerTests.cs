/*
 * Drives the site-manager view model end to end by swapping SiteService's static load and save
 * delegates for lambdas: one adds a single site, the other captures the list it is given. The test
 * expects construction to clear SelectingElements and loading to show the injected site. Insert
 * must be disabled for a name that differs from an existing one only in case. Closing must raise
 * RequestClose and save both sites in order. The delegates are static, so the finally block clears
 * them.
 */
using System.Collections.Generic;
using PELRIMEX.Interface.Classes;
using PELRIMEX.Interface.Model;
using PELRIMEX.Interface.Services;
using PELRIMEX.Interface.UI.ViewModel;
using Xunit;

namespace PELRIMEX.Tests.FSR
{
    public class SiteManagerTests
    {
        [Fact]
        public void Site_manager_loads_and_saves_sites_through_the_host_hooks()
        {
            IList<Site> lstSaved = null;
            bool bClosed = false;
            // Set beforehand so the assertion after construction shows that the view model resets
            // it.
            SiteService.SelectingElements = true;
            SiteService.OnLoadExstensibleStorage = (ref IList<Site> lstSites) => { lstSites.Add(new Site("Block A", "north")); return true; };
            SiteService.OnSaveExstensibleStorage = lstSites => { lstSaved = lstSites; return true; };
            try
            {
                WindowSiteManagerVM vm = new WindowSiteManagerVM();
                Assert.False(SiteService.SelectingElements);
                vm.LoadSites();
                Assert.Equal("Block A", vm.Sites[0].Name);

                vm.Name = "block a";
                Assert.False(vm.Insert.CanExecute(null));
                vm.Name = "Block B";
                vm.Description = "south";
                vm.Insert.Execute(null);
                Assert.Equal("Block B", vm.SelectedSite.Name);
                Assert.Equal(0, vm.SelectedSite.ElementsIdsQtd);

                vm.RequestClose += (s, e) => bClosed = true;
                vm.Close.Execute(null);
                Assert.True(bClosed);
                Assert.Equal(new[] { "Block A", "Block B" }, new[] { lstSaved[0].Name, lstSaved[1].Name });
            }
            finally
            {
                SiteService.OnLoadExstensibleStorage = null;
                SiteService.OnSaveExstensibleStorage = null;
            }
        }
    }
}
