/*
 * Shows a process file image that the user can zoom and pan. Each time the page appears the image
 * is fetched from Global.GetProcessFile by ProcessFileName. A tap toggles the Content between
 * scale 1 and 4, and pinch and pan gestures change its Scale and Translation directly.
 * currentScale carries the scale between taps and pinches, while xOffset and yOffset keep the
 * translation left by the last completed gesture so the next pinch or pan starts from it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Brilenor.Trm.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessDetailPage : ContentPage
    {
        const double MIN_SCALE = 1;
        const double MAX_SCALE = 4;

        double startScale,
               currentScale,
               startX,
               startY,
               xOffset,
               yOffset;

        int once;

        public ProcessDetailPage()
        {
            InitializeComponent();

            this.Appearing += ProcessDetailPage_Appearing;

            Scale = MIN_SCALE;
            TranslationX = TranslationY = 0;
            AnchorX = AnchorY = 0;

        }
        /// <summary>
        /// Runs on every appearance, so coming back from another page fetches the image again;
        /// ProcessFileName has to be set before the page is shown.
        /// </summary>
        private async void ProcessDetailPage_Appearing(object sender, EventArgs e)
        {
            ProcessImage.Source = await Global.GetProcessFile(this, this.ProcessFileName);
        }

        public string ProcessFileName { get; internal set; }

        private void OnTapped(object sender, EventArgs e)
        {
            if (this.Content.Scale > MIN_SCALE)
            {
                RestoreScaleValues();
                // The scroll height grows by one screen height when a tap magnifies; here the
                // layout's own height comes back, whether a tap or a pinch magnified.
                ScrollContent.HeightRequest = -1;
            }
            else
            {
                // The top-centre anchor makes the 4x zoom spread evenly left and right and only
                // downward from the top.
                this.Content.AnchorX = 0.5;
                this.Content.AnchorY = 0;

                // Magnify X4
                this.Content.ScaleTo(MAX_SCALE, 250, Easing.CubicInOut);
                // Stored as RestoreScaleValues stores 1, so the next pinch goes on from 4.
                currentScale = MAX_SCALE;
                ScrollContent.HeightRequest = ScrollContent.Height + App.ScreenHeight;
            }
        }

        private void ProcessImage_MeasureInvalidated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Animates back to scale 1 and also sets the translation at once, then copies it into
        /// xOffset and yOffset so the next pan starts from the reset position and not the zoomed
        /// one.
        /// </summary>
        private void RestoreScaleValues()
        {
            this.Content.ScaleTo(MIN_SCALE, 250, Easing.CubicInOut);
            this.Content.TranslateTo(0.5, 0.5, 250, Easing.CubicInOut);

            currentScale = MIN_SCALE;
            this.Content.TranslationX = 0.5;
            this.Content.TranslationY = 0.5;
            xOffset = this.Content.TranslationX;
            yOffset = this.Content.TranslationY;
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                startScale = this.Content.Scale;
                this.Content.AnchorX = 0;
                this.Content.AnchorY = 0;
            }
            if (e.Status == GestureStatus.Running)
            {
                // e.Scale is the change since the previous update, so its excess over 1, weighted
                // by the scale at pinch start, is added: from 1, an update of 1.1 gives 1.1. Only
                // the lower bound of 1 is applied here.
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Max(MIN_SCALE, currentScale);

                // Converts the pinch origin, given as a fraction of the gesture area, into a
                // fraction of the content's unscaled size, allowing for where the content is
                // rendered now.
                double renderedX = this.Content.X + xOffset;
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (this.Content.Width * startScale);
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                double renderedY = this.Content.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (this.Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                // Shifting by the origin times the growth in scale keeps the pinched point under
                // the fingers. The clamp to between minus the size times (scale minus 1) and 0
                // keeps an edge from being pulled inside the view: width 400 at scale 2 allows
                // -400 to 0.
                double targetX = xOffset - (originX * this.Content.Width) * (currentScale - startScale);
                double targetY = yOffset - (originY * this.Content.Height) * (currentScale - startScale);
                this.Content.TranslationX = targetX.Clamp(-this.Content.Width * (currentScale - 1), 0);
                this.Content.TranslationY = targetY.Clamp(-this.Content.Height * (currentScale - 1), 0);

                this.Content.Scale = currentScale;
            }
            if (e.Status == GestureStatus.Completed)
            {
                // Store the translation delta's of the wrapped content
                xOffset = this.Content.TranslationX;
                yOffset = this.Content.TranslationY;
            }
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
             switch (e.StatusType)
            {
                case GestureStatus.Started:
                    startX = e.TotalX;
                    startY = e.TotalY;

                    this.Content.AnchorX = 0;
                    this.Content.AnchorY = 0;


                break;
                case GestureStatus.Running:
                    // Calculate the X and Y bounds for panning wrapped content with the current scale
                    var maxX = this.Content.Scale * this.Content.Width - this.Content.Width;
                    this.Content.TranslationX = Math.Min(0, Math.Max(-maxX, xOffset + e.TotalX - startX));

                    var maxY = this.Content.Scale * this.Content.Height - this.Content.Height;
                    this.Content.TranslationY = Math.Min(0, Math.Max(-maxY, yOffset + e.TotalY - startY));
                break;
                case GestureStatus.Completed:
                    // Store the translation delta's of the wrapped content
                    xOffset = this.Content.TranslationX;
                    yOffset = this.Content.TranslationY;
                break;
            }
        }
    }
}
