/*
 * Subclasses the ZXing scanner page with a default constructor and two event handlers that each
 * ask the scanner to autofocus.
 */
using System;
using ZXing.Net.Mobile.Forms;

namespace Brilenor.Ems.Mobile
{
    class MyScanPage : ZXingScannerPage
    {
        public MyScanPage() : base()
        {
        }

        private void MyScanPage_SizeChanged(object sender, EventArgs e)
        {
            this.AutoFocus();
        }

        private void MyScanPage_Appearing(object sender, EventArgs e)
        {
            this.AutoFocus();
        }

    }
}
