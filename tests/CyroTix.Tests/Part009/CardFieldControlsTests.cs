using System;
using System.Linq;
using CyroTix.Mobile.UI.Controls.DateTime;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Tests.App;
using Xamarin.Forms;
using Xunit;
using CoreMobileField = CyroTix.DefLib.Core.View.Mobile.MobileField;
using MobileField = CyroTix.DefLib.Access.View.Mobile.MobileField;

namespace CyroTix.Tests.Part009
{
    /// <summary>
    /// A card's field controls on a new record of the signed-in demo; the platform's dialogs set their pickers as the
    /// phone's renderers do.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public class CardFieldControlsTests
    {
        [Fact]
        public void TimeField_TakesTheTimePickedInThePlatformsDialog()
        {
            using (var app = new DemoApp())
            {
                app.SignIn();
                var field = new MobileField(DefUtils.DefView(86).MobileView, new CoreMobileField { FId = 9018 }); // "Zeit erfasst"
                var entry = new TimePickerEntry(ObjCatModel.CreateWithNewRecord(86), field, false);

                entry.Descendants().OfType<TimePicker>().Single().Time = new TimeSpan(14, 30, 0);

                Assert.Equal(new TimeSpan(14, 30, 0), entry.Time);
            }
        }
    }
}
