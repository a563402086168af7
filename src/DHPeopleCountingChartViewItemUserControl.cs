using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace DHPeopleCounting.Client
{
    /// <summary>
    /// The chart view: draws the series that the search panel sends as grouped columns, one group
    /// per label, and saves the chart as a PNG file when the search panel asks for it.
    /// </summary>
    public class DHPeopleCountingChartViewItemUserControl : ViewItemUserControl
    {
        private static readonly Brush[] SeriesBrushes = { Brushes.SteelBlue, Brushes.DarkOrange };
        private readonly List<object> _messageRegistrationObjects = new List<object>();
        private PluginIntenalData.PeopleCountData _peopleCountData;

        public DHPeopleCountingChartViewItemUserControl()
        {
            BackColor = Color.White;
            DoubleBuffered = true;
            ResizeRedraw = true;
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
        }

        public override void Init()
        {
            base.Init();
            _messageRegistrationObjects.Add(EnvironmentManager.Instance.RegisterReceiver(SearchPeopleCountDataReceiver, new MessageIdFilter(DHPeopleCountingDefinition.SearchPeopleCountData)));
            _messageRegistrationObjects.Add(EnvironmentManager.Instance.RegisterReceiver(ExportChartReceiver, new MessageIdFilter(DHPeopleCountingDefinition.ExportChartReceiver)));
        }

        public override void Close()
        {
            foreach (var messageReceiver in _messageRegistrationObjects)
            {
                EnvironmentManager.Instance.UnRegisterReceiver(messageReceiver);
            }
            _messageRegistrationObjects.Clear();
            base.Close();
        }

        private object SearchPeopleCountDataReceiver(VideoOS.Platform.Messaging.Message message, FQID sender, FQID related)
        {
            // A message with no data clears the chart.
            _peopleCountData = message.Data as PluginIntenalData.PeopleCountData;
            Invalidate();
            return null;
        }

        private object ExportChartReceiver(VideoOS.Platform.Messaging.Message message, FQID sender, FQID related)
        {
            using (var saveFileDialog = new SaveFileDialog { Filter = "PNG image (*.png)|*.png", DefaultExt = "png", FileName = "PeopleCounting.png" })
            {
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    using (var bitmap = new Bitmap(ClientSize.Width, ClientSize.Height))
                    {
                        DrawToBitmap(bitmap, ClientRectangle);
                        bitmap.Save(saveFileDialog.FileName, ImageFormat.Png);
                    }
                }
            }
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Room at the left for the scale, at the top for the legend and at the bottom for the
            // labels and the axis title.
            var plot = Rectangle.FromLTRB(50, 40, ClientSize.Width - 20, ClientSize.Height - 50);
            if (_peopleCountData == null || _peopleCountData.ChartDatas.Count == 0 || _peopleCountData.ChartDatas[0].Count == 0 || plot.Width < 1 || plot.Height < 1)
                return;
            var graphics = e.Graphics;
            var series = _peopleCountData.ChartDatas;
            var labels = series[0].Select(p => p.Key).ToList();
            // Rounded up to a multiple of four, so that the grid lines fall on whole numbers.
            var maxValue = (Math.Max(1, series.SelectMany(s => s).Max(p => p.Value)) + 3) / 4 * 4;
            var centered = new StringFormat { Alignment = StringAlignment.Center };
            var rightAligned = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };

            // The scale: four grid lines above the axis.
            for (var i = 0; i <= 4; i++)
            {
                var y = plot.Bottom - plot.Height * i / 4f;
                graphics.DrawLine(i == 0 ? Pens.Black : Pens.Gainsboro, plot.Left, y, plot.Right, y);
                graphics.DrawString((maxValue * i / 4).ToString(), Font, Brushes.Black, plot.Left - 4, y, rightAligned);
            }
            graphics.DrawLine(Pens.Black, plot.Left, plot.Top, plot.Left, plot.Bottom);

            // The columns, and as many labels under them as fit side by side.
            var groupWidth = (float)plot.Width / labels.Count;
            var columnWidth = groupWidth * 0.8f / series.Count;
            var labelStep = (int)Math.Ceiling((labels.Max(l => graphics.MeasureString(l, Font).Width) + 6) / groupWidth);
            for (var i = 0; i < labels.Count; i++)
            {
                for (var s = 0; s < series.Count && i < series[s].Count; s++)
                {
                    var height = plot.Height * Math.Max(0, series[s][i].Value) / (float)maxValue;
                    graphics.FillRectangle(SeriesBrushes[s % SeriesBrushes.Length], plot.Left + groupWidth * (i + 0.1f) + columnWidth * s, plot.Bottom - height, columnWidth, height);
                }
                if (i % labelStep == 0)
                    graphics.DrawString(labels[i], Font, Brushes.Black, plot.Left + groupWidth * (i + 0.5f), plot.Bottom + 4, centered);
            }
            graphics.DrawString(_peopleCountData.AxisXTitle, Font, Brushes.Black, plot.Left + plot.Width / 2f, plot.Bottom + 26, centered);

            // The legend: in and out for the line rule; for the regional rule, those who stayed
            // under the residence time and those who stayed at least that long.
            var residenceTime = _peopleCountData.ResidenceTime;
            var legend = residenceTime == 0 ? new[] { "In", "Out" } : new[] { $"Stayed under {residenceTime}s", $"Stayed {residenceTime}s or longer" };
            float x = plot.Left;
            for (var s = 0; s < series.Count && s < legend.Length; s++)
            {
                graphics.FillRectangle(SeriesBrushes[s % SeriesBrushes.Length], x, 14, 12, 12);
                graphics.DrawString(legend[s], Font, Brushes.Black, x + 16, 13);
                x += 16 + graphics.MeasureString(legend[s], Font).Width + 20;
            }
        }
    }
}
