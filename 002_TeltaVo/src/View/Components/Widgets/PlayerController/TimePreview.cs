using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.View.Components.Widgets.PlayerController
{
    /// <summary>
    /// Shows "current / total" play time, optionally above a thin progress bar.
    /// </summary>
    public partial class TimePreview : UserControl
    {
        private int _totalSeconds;
        private int _currentSeconds;
        private bool _hideWhenZero;
        private bool _showProgressBar;
        private string _timeFormat = "HH:mm:ss";

        public int TotalSeconds { get { return _totalSeconds; } set { _totalSeconds = value; Invalidate(); } }
        public int CurrentSeconds { get { return _currentSeconds; } set { _currentSeconds = value; Invalidate(); } }
        public TimeSpan TotalTime { get { return TimeSpan.FromSeconds(TotalSeconds); } set { TotalSeconds = (int)value.TotalSeconds; } }
        public TimeSpan CurrentTime { get { return TimeSpan.FromSeconds(CurrentSeconds); } set { CurrentSeconds = (int)value.TotalSeconds; } }
        public bool HideWhenZero { get { return _hideWhenZero; } set { _hideWhenZero = value; Invalidate(); } }
        public bool ShowProgressBar { get { return _showProgressBar; } set { _showProgressBar = value; Invalidate(); } }
        public string TimeFormat { get { return _timeFormat; } set { _timeFormat = value; Invalidate(); } }

        public TimePreview()
        {
            InitializeComponent();
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        private string format(int seconds)
        {
            return new DateTime(TimeSpan.FromSeconds(Math.Max(0, seconds)).Ticks).ToString(TimeFormat);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (HideWhenZero && TotalSeconds <= 0 && CurrentSeconds <= 0) return;
            string text = TotalSeconds > 0 ? format(CurrentSeconds) + " / " + format(TotalSeconds) : format(CurrentSeconds);
            int barHeight = ShowProgressBar && TotalSeconds > 0 ? 3 : 0;
            TextRenderer.DrawText(e.Graphics, text, Font, new Rectangle(0, 0, Width, Height - barHeight), ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            if (barHeight > 0)
            {
                int filled = (int)(Width * Math.Min(1.0, (double)CurrentSeconds / TotalSeconds));
                using (var brush = new SolidBrush(ForeColor))
                    e.Graphics.FillRectangle(brush, 0, Height - barHeight, filled, barHeight);
            }
        }
    }
}
