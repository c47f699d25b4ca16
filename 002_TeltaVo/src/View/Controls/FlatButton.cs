/*
 * Paints a flat, hand-cursor button that in dark mode draws only a recolored copy of its image and
 * an optional border, with the parent's background around them. Setting Image builds the enabled
 * and disabled dark copies up front, and OnPaint picks one by Enabled; outside dark mode the base
 * button paints itself.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.View.Controls
{
    public class FlatButton : Button
    {
        private Image _darkImage;
        private Image _darkDisabledImage;

        private bool _darkmode;

        /// <summary>
        /// Hides the base Image so every assignment through this type rebuilds the dark copies;
        /// assigning through a Button reference goes to the base property and skips that.
        /// </summary>
        public new Image Image
        {
            get { return base.Image; }
            set { base.Image = value; createDarkImage(); }
        }

        public bool UseDarkmode
        {
            get
            {
                return _darkmode;
            }
            set
            {
                _darkmode = value;
            }
        }

        public FlatButton()
            : base()
        {
            FlatStyle = FlatStyle.Flat;
            Cursor = Cursors.Hand;
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (_darkmode)
            {
                var backColor = BackColor;
                if (Enabled)
                {
                    backColor = TeltaVo.Model.WindowSettings.BackgroundColorButton_Dark;
                }
                else
                {
                    backColor = TeltaVo.Model.WindowSettings.DisabledColor_Dark;
                }

                // The surface starts in the parent's color; the button color replaces it only when
                // the image is smaller than the button in at least one direction, and then it
                // covers the whole surface.
                pevent.Graphics.Clear(Parent.BackColor);
                var image = Enabled ? _darkImage : _darkDisabledImage;
                int y = 0;
                int x = 0;
                if (image != null)
                {
                    if (image.Width + 1 < Width)
                    {
                        // Centers the image: Width 30 and an image 16 wide give x = 15 - 8 = 7,
                        // drawn at 8 because of the 1-pixel offset below.
                        x = Width / 2 - image.Width / 2;
                        pevent.Graphics.Clear(backColor);
                    }
                    if (image.Height + 1 < Height)
                    {
                        y = Height / 2 - image.Height / 2;
                        pevent.Graphics.Clear(backColor);
                    }

                    var q = new Rectangle(x + 1, y + 1, image.Width, image.Height);

                    //draw image offsetted
                    pevent.Graphics.DrawImage(image, q, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, new System.Drawing.Imaging.ImageAttributes());
                }

                // Any positive BorderSize draws the same 1-pixel frame.
                if (this.FlatAppearance.BorderSize > 0)
                {
                    using (Pen p = new Pen(TeltaVo.Model.WindowSettings.DisabledColor_Dark))
                    {
                        Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
                        pevent.Graphics.DrawRectangle(p, rect);
                    }
                }
            }
            else
            {
                base.OnPaint(pevent);
            }
        }

        private void createDarkImage()
        {
            if (Image == null) return;

            // Enabled copy: black becomes the dark button foreground, then white becomes the dark
            // button background. The disabled copy maps black to the button background and white
            // to the disabled color.
            _darkImage = Tools.ChangeColor(Image, Color.Black, TeltaVo.Model.WindowSettings.ForegroundColorButton_Dark);
            _darkImage = Tools.ChangeColor(_darkImage, Color.White, TeltaVo.Model.WindowSettings.BackgroundColorButton_Dark);

            _darkDisabledImage = Tools.ChangeColor(Image, Color.Black, TeltaVo.Model.WindowSettings.BackgroundColorButton_Dark);
            _darkDisabledImage = Tools.ChangeColor(_darkDisabledImage, Color.White, TeltaVo.Model.WindowSettings.DisabledColor_Dark);
        }
    }
}
