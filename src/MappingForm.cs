/*
 * Shows a modal dialog that pairs each added item with one option from a shared list. Items and
 * options must be added before Execute, which copies the options into every drop-down and shows
 * the dialog; GetItem reads the picks afterwards. Index 0 is the empty entry meaning no choice,
 * and picking a nonempty option in one row clears it from any other row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DORLERO
{
    // Maps each new field (left) to one of the old fields (right); an old field can be picked for one row only
    internal class MappingForm : Form
    {
        private Label title = new Label { Dock = DockStyle.Top, Height = 30 };
        private TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, RowCount = 1 };
        private Label leftCaption = new Label { AutoSize = true, Font = new System.Drawing.Font(Control.DefaultFont, System.Drawing.FontStyle.Bold) };
        private Label rightCaption = new Label { AutoSize = true, Font = new System.Drawing.Font(Control.DefaultFont, System.Drawing.FontStyle.Bold) };
        private Dictionary<string, ComboBox> items = new Dictionary<string, ComboBox>();
        /// <summary>
        /// Starts with "" so that index 0 in every box is the empty choice.
        /// </summary>
        private List<string> options = new List<string> { "" };

        internal string Caption { set { Text = value; } }
        internal string Title { set { title.Text = value; } }
        internal string LeftColumnCaption { set { leftCaption.Text = value; } }
        internal string RightColumnCaption { set { rightCaption.Text = value; } }

        internal MappingForm()
        {
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(500, 400);
            Padding = new Padding(10);
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            table.Controls.Add(leftCaption, 0, 0);
            table.Controls.Add(rightCaption, 1, 0);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            // Added before the title and buttons because docking lays out later-added controls
            // first, so this Fill panel takes the space left between them and scrolls long lists.
            var rows = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            rows.Controls.Add(table);
            Controls.Add(rows);
            Controls.Add(title);
            Controls.Add(buttons);
        }

        internal void AddItem(string item)
        {
            var cbo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            cbo.SelectedIndexChanged += (s, e) => {
                // Matching by index works because every box gets the same list in Execute. With
                // options "", "A", "B", picking "A" (index 1) here sets any other row showing "A"
                // to index 0; that fires the other box's handler, which stops because its index is
                // 0.
                if (cbo.SelectedIndex > 0) // Clear the same option in other rows
                    foreach (var other in items.Values.Where(c => c != cbo && c.SelectedIndex == cbo.SelectedIndex)) other.SelectedIndex = 0;
            };
            items[item] = cbo;
            // The captions use row 0, so the first item goes to row 1 and each item adds one row.
            int row = table.RowCount++;
            table.Controls.Add(new Label { Text = item, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            table.Controls.Add(cbo, 1, row);
        }

        internal void AddOption(string option)
        {
            options.Add(option);
        }

        internal bool Execute()
        {
            // Copies the options as they are now, so options added after this call do not appear.
            foreach (var cbo in items.Values)
            {
                cbo.Items.AddRange(options.ToArray());
                cbo.SelectedIndex = 0;
            }
            return ShowDialog() == DialogResult.OK;
        }

        internal object GetItem(string item)
        {
            // Gives the chosen option string, "" for a row left empty, or null for an item never
            // added.
            return items.ContainsKey(item) ? items[item].SelectedItem : null;
        }
    }
}
