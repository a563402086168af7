// Stand-in for the video management client that hosts the plug-in: it puts the cameras of a count
// file into the configuration, starts the camera stand-in, loads DHPeopleCountingDefinition and
// shows its view items in one window, the search panel at the left and the chart filling the rest.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DHPeopleCounting;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace ClientHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var countsFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "counts.csv");
            var camera = new PeopleCountingCamera(File.ReadAllLines(countsFile));
            Configuration.Instance.Items.AddRange(camera.Cameras());
            camera.Start();
            Application.EnableVisualStyles();
            Application.Run(new HostForm(new DHPeopleCountingDefinition()));
        }
    }

    public class HostForm : Form
    {
        private readonly PluginDefinition _definition;

        public HostForm(PluginDefinition definition)
        {
            _definition = definition;
            Text = definition.Name;
            Size = new Size(1100, 480);
            MainMenuStrip = new MenuStrip();
            // As a view switch in the client does: the view items close and new ones open.
            MainMenuStrip.Items.Add("Switch view", null, (sender, e) => OpenViewItems());
            Controls.Add(MainMenuStrip);
            OpenViewItems();
            FormClosed += (sender, e) => CloseViewItems();
        }

        public List<ViewItemUserControl> ViewItems { get; private set; } = new List<ViewItemUserControl>();

        private void OpenViewItems()
        {
            CloseViewItems();
            ViewItems = _definition.ViewItemPlugins.Select(p => p.GenerateViewItemManager().GenerateViewItemUserControl()).ToList();
            foreach (var viewItem in ViewItems)
            {
                viewItem.Dock = viewItem == ViewItems[0] ? DockStyle.Left : DockStyle.Fill;
                Controls.Add(viewItem);
                viewItem.BringToFront();
                viewItem.Init();
            }
        }

        private void CloseViewItems()
        {
            foreach (var viewItem in ViewItems)
            {
                viewItem.Close();
                Controls.Remove(viewItem);
                viewItem.Dispose();
            }
        }
    }
}
