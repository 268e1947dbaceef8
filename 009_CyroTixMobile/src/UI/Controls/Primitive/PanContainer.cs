/*
 * Wraps content that the user can drag only to the left. On release, it either slides fully off to
 * the left or snaps back to zero, depending on how far it was dragged.
 */
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Primitive
{
    public class PanContainer : ContentView 
    {
        public PanContainer()
        {
            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(panGesture);
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Translate and ensure we don't pan beyond the wrapped user interface element bounds.
                    Content.TranslationX = e.TotalX < 0 ? e.TotalX : 0;
                    break;
                case GestureStatus.Completed:
                    // With Width 400 the threshold is -100: a release at -150 sets TranslationX to
                    // -400, and a release at -80 sets it to 0.
                    Content.TranslationX = Content.TranslationX < -1*(Width/4) ? -1*Width : 0;
                    break;
            }
        }
    }
}
