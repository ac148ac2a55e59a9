using PdfSharp.Drawing;
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace ZalsaNix
{
    public class LogoPage : Page
    {
        private Uri m_logo;

        /// <summary>
        /// The logo is measured when it is set, so that lines added before drawing can leave room
        /// for it.
        /// </summary>
        public Uri Logo
        {
            get { return m_logo; }
            set
            {
                m_logo = value;
                BitmapImage img = value != null ? new BitmapImage(value) : null;
                this.LogoHeight = img != null ? img.Height : 0;
                this.LogoWidth = img != null ? img.Width : 0;
            }
        }

        public double LogoWidth { get; private set; }
        public double LogoHeight { get; private set; }

        public LogoPage(File file) : base(file)
        {
        }

        /// <summary>
        /// The logo is right-aligned inside the top and right margins, at the size measured when it
        /// was set, so that content drawn afterwards can start below it.
        /// </summary>
        protected override void OnDraw(XGraphics handle)
        {
            base.OnDraw(handle);

            if (this.Logo != null)
            {
                handle.DrawImage(XImage.FromFile(this.Logo.LocalPath), this.Width - this.Margin.Right - this.LogoWidth, this.Margin.Top, this.LogoWidth, this.LogoHeight);
            }
        }
    }
}
