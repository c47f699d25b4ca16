using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace TeltaVo.Plugins.URLResolver
{
    /// <summary>
    /// Dialog to edit the parameter values of a resolver script. parameter maps name to type.
    /// </summary>
    public partial class PhantomJS_Settings_Parameter : Form
    {
        public Dictionary<string, string> Result { get; private set; }

        public PhantomJS_Settings_Parameter(Dictionary<string, string> parameter, Dictionary<string, string> values)
        {
            InitializeComponent();
            foreach (var p in parameter)
            {
                string value = null;
                if (values != null) values.TryGetValue(p.Key, out value);
                dgv_Parameter.Rows.Add(p.Key, p.Value, value);
            }
        }

        private void b_OK_Click(object sender, EventArgs e)
        {
            var result = new Dictionary<string, string>();
            foreach (DataGridViewRow row in dgv_Parameter.Rows)
            {
                string name = (string)row.Cells[0].Value, type = (string)row.Cells[1].Value, value = row.Cells[2].Value as string;
                if (string.IsNullOrEmpty(value)) continue;
                double d;
                int i;
                if ((type == PhantomJS_Script.PARAMETER_TYPE_INT && !int.TryParse(value, out i)) ||
                    (type == PhantomJS_Script.PARAMETER_TYPE_FLOAT && !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)))
                {
                    MessageBox.Show(this, "The value of '" + name + "' must be of type " + type);
                    return;
                }
                result[name] = value;
            }
            Result = result;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
