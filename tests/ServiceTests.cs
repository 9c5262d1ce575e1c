using System;
using System.IO;
using GoogleMobileAds.Api;
using LorsaTor.WordSearch;
using LorsaTor.WordSearch.Example;
using UnityEngine.Purchasing;
using Xunit;
using static Tests.Play;

namespace Tests {
    /// <summary>
    /// Checks the ad, analytics and purchase paths. Ad and analytics calls write lines to
    /// Console.Error, which one test captures to check their order and content. The other test buys
    /// the no-ads option through IAPManager, with the Store's paid switch on only for that call.
    /// </summary>
    public class ServiceTests {
        [Fact]
        public void ANewGameShowsTheInterstitialThenTheGridWithTheBannerAndLogsAnalytics() {
            StringWriter log = new StringWriter();
            TextWriter error = Console.Error;
            // Console.Error is swapped only while the game starts and is put back in finally, so a
            // failure cannot leave later output captured.
            Console.SetError(log);
            Host host;
            try {
                host = NewHost();
                host.NewGame(GameType.Standard, GridSize.Small);
            } finally {
                Console.SetError(error);
            }
            string text = log.ToString();
            // InRange also fails when the interstitial line is missing, since IndexOf then gives
            // -1.
            Assert.InRange(text.IndexOf("[ad] interstitial"), 0, text.IndexOf("Showing Game After INT"));
            Assert.Contains("[analytics] start_game game=11", text);
            // 81 cells is the 9 by 9 Small grid.
            Assert.Equal(81, host.Grid(out _).Length);
            Assert.NotNull(Field<BannerView>(host.Game, "bannerView"));
            Assert.True(BannerView.AnyShown);
        }

        [Fact]
        public void NoAdsIsBoughtOnlyWhenTheStoreTakesPayment() {
            Host host = NewHost();
            host.NewGame(GameType.Standard, GridSize.Small);
            host.Game.OnMenuClicked();
            host.Game.purchaseClick();
            host.Game.restoreClick();
            // Without payment, purchase and restore leave the ad type at 2.
            Assert.Equal(2, IAPManager.Instance.getAdType());

            Store.SetPaid(true);
            try {
                IAPManager.Instance.BuyNoAds();
            } finally {
                // The paid switch is reset in finally so later tests start unpaid.
                Store.SetPaid(false);
            }
            Assert.Equal(0, IAPManager.Instance.getAdType());
            host.NewGame(GameType.Standard, GridSize.Small);
            // Once no-ads is bought, a new game makes no banner.
            Assert.Null(Field<BannerView>(host.Game, "bannerView"));
        }
    }
}
