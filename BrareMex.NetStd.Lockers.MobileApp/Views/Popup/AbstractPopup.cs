/*
 * Base page for bottom-sheet popups: it picks padding by device idiom and sets a scale animation
 * that enters and leaves from the bottom, then handles tap and pan gestures on the sheet. A pan
 * drags the view downward while running, and on release the sheet either snaps back or slides off
 * the page and closes. Closing pops all popups from the navigation stack first and raises Closed
 * only afterwards.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup
{
    public abstract class AbstractPopup : PopupPage
    {
        public int BottomSheetScrollDownSize = 100;

        /// <summary>
        /// Milliseconds shared by the page's enter and exit animations and by the sheet's open and
        /// close translations.
        /// </summary>
        private uint duration = 250;

        public event EventHandler Closed;
        /// <summary>
        /// Last TotalY seen while the pan was running, read on Completed to choose between opening
        /// and closing; it is not reset between gestures.
        /// </summary>
        private double currentPosition;

        public AbstractPopup()
        {
#pragma warning disable Xamarin.Forms.Deprecated // Device is obsolete in 4.7.0
            if (Device.Idiom == TargetIdiom.Desktop)
#pragma warning restore Xamarin.Forms.Deprecated // Device is obsolete in 4.7.0
            {
                this.Padding = new Thickness(15, 30, 15, 0);
            }
            else
            {
                this.Padding = new Thickness(10, 50, 10, 0);
            }


            this.Animation = new ScaleAnimation()
            {
                DurationIn = this.duration,
                DurationOut = this.duration,
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom,
                EasingIn = Easing.SinIn,
                EasingOut = Easing.SinIn,
            };
        }

        internal virtual void OnClosed()
        {
            this.Closed?.Invoke(this, new EventArgs());
        }

        internal virtual async void Close()
        {
            await PopupNavigation.Instance.PopAllAsync(true);
            this.OnClosed();
        }

        public virtual async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Looks up an element named "bottomSheet" in the derived page, so pages without one
            // ignore taps.
            var bottomSheet = this.FindByName("bottomSheet") as View;
            if (bottomSheet == null)
            {
                return;
            }

            // Nudges the sheet 25 units down in 50 ms, then bounces it back to rest in 200 ms.
            await bottomSheet.TranslateTo(bottomSheet.X - this.Padding.Left, 25, 50);
            await bottomSheet.TranslateTo(bottomSheet.X - this.Padding.Left, 0, 200, Easing.BounceOut);
        }


        public virtual async void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            var view = sender as View;

            switch (e.StatusType)
            {
                case GestureStatus.Started:

                    break;
                case GestureStatus.Running:
                    this.currentPosition = e.TotalY;

                    // Upward drags are recorded but never move the view above its resting
                    // position.
                    if (e.TotalY > 0)
                    {
                        view.TranslationY = e.TotalY;
                    }

                    break;
                case GestureStatus.Completed:
                    // Five percent of the view height, e.g. 20 for a 400-high view: a release at
                    // 15 reopens, one at 30 closes.
                    var openthreshold = view.Height * 0.05;

                    if (currentPosition < openthreshold)
                    {
                        await OpenSheet(view);
                    }
                    else
                    {
                        await CloseSheet(view);
                    }

                    break;
                case GestureStatus.Canceled:
                    break;
            }
        }

        public async Task OpenSheet(View view)
        {
            try
            {
                await Task.WhenAll(
                      view.TranslateTo(0, 0, this.duration, Easing.SinIn)
                    );
            }
            catch (Exception)
            {
            }
        }

        public async Task CloseSheet(View view)
        {
            try
            {
                // Slides the view down by the full page height so it is off screen before Close
                // pops the popups.
                await Task.WhenAll(
                      view.TranslateTo(0, this.Height, this.duration, Easing.SinIn)

                    );

                this.Close();

            }
            catch (Exception)
            {
            }
        }
    }
}
