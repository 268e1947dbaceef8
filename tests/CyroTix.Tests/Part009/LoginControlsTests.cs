using System.Collections.Generic;
using System.Threading.Tasks;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Controls.Alert;
using CyroTix.Mobile.UI.Pages.Login;
using Xamarin.Forms;
using Xunit;

namespace CyroTix.Tests.Part009
{
    public class LoginControlsTests
    {
        /// <summary>
        /// Every test here builds Forms views, which need the test platform.
        /// </summary>
        public LoginControlsTests()
        {
            TestPlatform.Ensure();
        }

        [Fact]
        public void Info_ShowsItsTextAndHidesWhenCleared()
        {
            var info = new Info();
            // A new Info has no text and so starts hidden.
            Assert.False(info.IsVisible);

            info.Text = "Anmeldung fehlgeschlagen.";
            Assert.True(info.IsVisible);
            Assert.Equal("Anmeldung fehlgeschlagen.", info.Label.Text);

            info.Text = string.Empty;
            Assert.False(info.IsVisible);
        }

        [Fact]
        public void PasswordStack_ShowsTheToggleOnlyWhileAPasswordIsEntered()
        {
            var stack = new PasswordStack();
            var entry = stack.FindByName<Entry>("PasswordEntry");
            var toggle = stack.FindByName<View>("ShowHidePasswordIcon");
            Assert.False(toggle.IsVisible);

            // Text typed into the entry shows through Password, and setting Password writes back
            // to the entry.
            entry.Text = "geheim";
            Assert.True(toggle.IsVisible);
            Assert.Equal("geheim", stack.Password);

            stack.Password = string.Empty;
            Assert.Equal(string.Empty, entry.Text);
            Assert.False(toggle.IsVisible);
        }

        [Fact]
        public void MandantListCell_IsTheSameTenantByIdAlone()
        {
            var a = new MandantListCell { MandantId = "7", MandantName = "Nord" };
            var b = new MandantListCell { MandantId = "7", MandantName = "Süd" };
            var set = new HashSet<MandantListCell> { a };

            // Equality and hashing use MandantId only, so a cell with another name counts as the
            // same tenant and is found in the set.
            Assert.Equal(a, b);
            Assert.Contains(b, set);
            Assert.NotEqual(a, new MandantListCell { MandantId = "8" });
        }

        [Fact]
        public async Task AlertView_HideStartsTheAfterActionBeforeTheAnimationEnds()
        {
            var view = new AlertView { StatusText = "heruntergeladen", ActionText = "Öffnen" };
            view.Show(null, null);
            Assert.True(view.IsVisible);
            Assert.Equal("heruntergeladen", view.StatusText);

            var animation = new TaskCompletionSource<bool>();
            var afterRan = false;
            // The after action runs at once, but the view stays visible until the animation task
            // completes.
            view.Hide(() => animation.Task, () => afterRan = true);

            Assert.True(afterRan);
            Assert.True(view.IsVisible);
            animation.SetResult(true);
            // Yielding lets the continuation after the animation run before the check.
            await Task.Yield();
            Assert.False(view.IsVisible);
        }
    }
}
