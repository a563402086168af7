// Stand-in for the VideoOS.Platform SDK's item picker: a dialog listing the items of KindFilter.
// OK, or a double click when AutoAccept is set, accepts the selected item.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VideoOS.Platform.UI
{
    public class ItemPickerForm : Form
    {
        private readonly ListBox _itemList = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Name" };

        public ItemPickerForm()
        {
            var okButton = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK, Enabled = false };
            Text = "Select item";
            AcceptButton = okButton;
            Controls.Add(_itemList);
            Controls.Add(okButton);
            _itemList.DoubleClick += (sender, e) =>
            {
                if (AutoAccept && _itemList.SelectedItem != null)
                    DialogResult = DialogResult.OK;
            };
            _itemList.SelectedIndexChanged += (sender, e) => okButton.Enabled = _itemList.SelectedItem != null;
        }

        public Guid KindFilter { get; set; }
        public bool AutoAccept { get; set; }
        public Item SelectedItem { get { return (Item)_itemList.SelectedItem; } }

        public void Init(List<Item> items)
        {
            _itemList.Items.AddRange(items.Where(i => i.FQID != null && i.FQID.Kind == KindFilter).ToArray());
        }
    }
}
