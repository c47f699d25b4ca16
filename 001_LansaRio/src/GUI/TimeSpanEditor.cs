using System;
using System.Windows.Forms;

namespace LansaRio.GUI {
    /// <summary>
    /// Edits a <see cref="TimeSpan"/> between <see cref="Min"/> and <see cref="Max"/> with an up-down time field in the given <see cref="CustomFormat"/>.
    /// </summary>
    public class TimeSpanEditor : UserControl {
        static readonly DateTime zero = new DateTime(2000, 1, 1);
        readonly DateTimePicker picker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm:ss", ShowUpDown = true, Dock = DockStyle.Fill, MinDate = zero, MaxDate = zero.AddDays(1), Value = zero };

        public event EventHandler<TimeSpan> ValueChanged;

        public TimeSpanEditor() {
            Controls.Add(picker);
            picker.ValueChanged += (s, e) => ValueChanged?.Invoke(this, Value);
        }

        public string CustomFormat { get { return picker.CustomFormat; } set { picker.CustomFormat = value; } }

        public TimeSpan Min { get { return picker.MinDate - zero; } set { picker.MinDate = zero + value; } }

        public TimeSpan Max { get { return picker.MaxDate - zero; } set { picker.MaxDate = zero + value; } }

        /// <summary>
        /// The time span; values outside Min..Max are clamped.
        /// </summary>
        public TimeSpan Value {
            get { return picker.Value - zero; }
            set { picker.Value = zero + (value < Min ? Min : value > Max ? Max : value); }
        }
    }
}
