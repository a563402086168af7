using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ClientHost;
using DHPeopleCounting.Client;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.UI;
using Xunit;
using Message = VideoOS.Platform.Messaging.Message;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DHPeopleCounting.Tests
{
    /// <summary>
    /// The plug-in as the host stand-in joins it, searching a camera stand-in that holds each
    /// test's own count lines. Times are given in UTC, as in the count lines, and shown local.
    /// </summary>
    public class HostTests : IDisposable
    {
        private const int Regional = 0, Line = 1, Daily = 0, Monthly = 1;
        /// <summary>
        /// Unregistered in Dispose. A camera receiver left from an earlier test would also answer
        /// this test's driver commands and send a second response.
        /// </summary>
        private readonly List<object> _registrations = new List<object>();
        /// <summary>
        /// Every message sent to the chart view, including those with null data that clear it.
        /// </summary>
        private readonly List<Message> _chartMessages = new List<Message>();
        private HostForm _host;

        public HostTests()
        {
            _registrations.Add(EnvironmentManager.Instance.RegisterReceiver((m, s, r) => { _chartMessages.Add(m); return null; },
                new MessageIdFilter(DHPeopleCountingDefinition.SearchPeopleCountData)));
        }

        /// <summary>
        /// The host closes first, so its view items unregister their own receivers before the
        /// test's receivers are removed.
        /// </summary>
        public void Dispose()
        {
            _host?.Close();
            _registrations.ForEach(EnvironmentManager.Instance.UnRegisterReceiver);
            Configuration.Instance.Items.Clear();
            PeopleCountingHistoricalData.selectedItem = null;
        }

        /// <summary>
        /// The header is prepended because the camera skips the first line. Its cameras go into the
        /// configuration so that OpenHost and the item picker can find them.
        /// </summary>
        private void StartCamera(params string[] counts)
        {
            var camera = new PeopleCountingCamera(new[] { "camera,channel,rule,time,in,out,stay" }.Concat(counts));
            Configuration.Instance.Items.AddRange(camera.Cameras());
            _registrations.Add(camera.Start());
        }

        /// <summary>
        /// Opens the host's view items with the search panel's settings restored as Init restores
        /// them; no camera name means the panel's own empty camera. The residence time is 30 s.
        /// </summary>
        private void OpenHost(string camera, string startUtc, string endUtc, int rule, int report)
        {
            _host?.Close();
            // An Item with no FQID and no name stands for no camera chosen. Single throws unless
            // exactly one configured camera has the name.
            PeopleCountingHistoricalData.selectedItem = camera == null ? new Item() : Configuration.Instance.Items.Single(i => i.Name == camera);
            PeopleCountingHistoricalData.startDateTime = Local(startUtc);
            PeopleCountingHistoricalData.endDateTime = Local(endUtc);
            PeopleCountingHistoricalData.ruleType = rule;
            PeopleCountingHistoricalData.reportType = report;
            // Index 1, which the regional tests read back as 30 s.
            PeopleCountingHistoricalData.residenceTime = 1;
            _host = new HostForm(new DHPeopleCountingDefinition());
            _host.Show();
        }

        /// <summary>
        /// Parsing a string ending in Z gives the local time of that UTC instant, which is the form
        /// the date pickers hold and show.
        /// </summary>
        private static DateTime Local(string utc)
        {
            return DateTime.Parse(utc).ToUniversalTime().ToLocalTime();
        }

        /// <summary>
        /// Searches the search panel's whole control tree. Single throws if the name is missing or
        /// appears twice.
        /// </summary>
        private T Find<T>(string name) where T : Control
        {
            return (T)_host.ViewItems[0].Controls.Find(name, true).Single();
        }

        private void SetRange(string startUtc, string endUtc)
        {
            Find<DateTimePicker>("startDateTimePicker").Value = Local(startUtc);
            Find<DateTimePicker>("endDateTimePicker").Value = Local(endUtc);
        }

        /// <summary>
        /// Clicks Search and gives what the chart view was sent last; the button must be on again.
        /// </summary>
        private PluginIntenalData.PeopleCountData Search()
        {
            // Cleared so that the result reflects only this click. It is null both when nothing
            // was sent and when the panel sent a clearing message.
            _chartMessages.Clear();
            Find<Button>("searchBtn").PerformClick();
            // The button is on again only once the search has finished or failed.
            Assert.True(Find<Button>("searchBtn").Enabled);
            return (PluginIntenalData.PeopleCountData)_chartMessages.LastOrDefault()?.Data;
        }

        /// <summary>
        /// Gives, for example, "11/20 09:00=4 11/20 10:00=2".
        /// </summary>
        private static string Points(IEnumerable<KeyValuePair<string, int>> series)
        {
            return string.Join(" ", series.Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>
        /// The expected points, from pairs of a UTC slot time and a value.
        /// </summary>
        private static string Expected(string labelFormat, params object[] slotsAndValues)
        {
            // Takes the pairs two at a time and formats each UTC slot in local time with the label
            // format. For example, ("MM/dd", "2026-11-21T00:00:00Z", 6) gives one "=6" entry
            // labelled with the local date of that instant.
            return string.Join(" ", Enumerable.Range(0, slotsAndValues.Length / 2)
                .Select(i => Local((string)slotsAndValues[2 * i]).ToString(labelFormat) + "=" + slotsAndValues[2 * i + 1]));
        }

        [Fact]
        public void HostCreatesAndInitsBothViewItemsThroughTheDefinition()
        {
            StartCamera("Entrance,1,Line,2026-11-20T08:10:00Z,1,2,0");
            OpenHost("Entrance", "2026-11-20T08:00:00Z", "2026-11-20T09:00:00Z", Line, Daily);
            Assert.IsType<DHPeopleCountingViewItemUserControl>(_host.ViewItems[0]);
            Assert.IsType<DHPeopleCountingChartViewItemUserControl>(_host.ViewItems[1]);
            Assert.Equal("Entrance", Find<Button>("selectCameraButton").Text);
        }

        [Fact]
        public void SelectCameraShowsThePickedCameraOnTheButton()
        {
            StartCamera("Entrance,1,Line,2026-11-20T08:10:00Z,1,2,0", "Hall,2,Region,2026-11-20T08:10:00Z,0,2,5");
            OpenHost(null, "2026-11-20T08:00:00Z", "2026-11-20T09:00:00Z", Line, Daily);
            // The picker opens modally, so PerformClick waits until it closes. The forms timer
            // still ticks in the dialog's message loop, so it can find the picker, select an item
            // and accept it.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                var picker = Application.OpenForms.OfType<ItemPickerForm>().SingleOrDefault();
                if (picker == null)
                    return;
                timer.Stop();
                var list = picker.Controls.OfType<ListBox>().Single();
                // Two cameras are named in the records, and both are of the camera kind the picker
                // lists.
                Assert.Equal(2, list.Items.Count);
                // Index 1 is Hall, because Cameras keeps the order in which the records first name
                // each camera.
                list.SelectedIndex = 1;
                ((Button)picker.AcceptButton).PerformClick();
            };
            timer.Start();
            Find<Button>("selectCameraButton").PerformClick();
            Assert.Equal("Hall", Find<Button>("selectCameraButton").Text);
        }

        [Fact]
        public void LineSearchSendsInAndOutOverSeveralPages()
        {
            StartCamera(
                "Entrance,1,Line,2026-11-20T08:10:00Z,1,2,0",
                "Entrance,1,Line,2026-11-20T08:50:00Z,3,0,0",
                "Entrance,1,Line,2026-11-20T09:15:00Z,4,1,0",
                "Entrance,1,Region,2026-11-20T09:20:00Z,9,9,0",
                "Exit,2,Line,2026-11-20T09:25:00Z,9,9,0",
                "Entrance,1,Line,2026-11-20T10:05:00Z,2,2,0",
                "Entrance,1,Line,2026-11-20T11:30:00Z,5,6,0",
                "Entrance,1,Line,2026-11-20T12:00:00Z,7,7,0",
                "Entrance,1,Line,2026-11-21T09:00:00Z,6,1,0");
            // The 09:20 Region line and the Exit line on channel 2 fail the rule or channel match.
            // The 12:00 line falls outside the range because the camera's end is exclusive. That
            // leaves four hours, more than the camera's page of three.
            OpenHost("Entrance", "2026-11-20T08:00:00Z", "2026-11-20T12:00:00Z", Line, Daily);

            var data = Search();
            Assert.Equal(0, data.ResidenceTime);
            Assert.Equal(2, data.ChartDatas.Count);
            // 08:00 holds 1+3 in and 2+0 out. Only hours that have records appear.
            Assert.Equal(Expected("MM/dd HH:mm", "2026-11-20T08:00:00Z", 4, "2026-11-20T09:00:00Z", 4, "2026-11-20T10:00:00Z", 2, "2026-11-20T11:00:00Z", 5), Points(data.ChartDatas[0]));
            Assert.Equal(Expected("MM/dd HH:mm", "2026-11-20T08:00:00Z", 2, "2026-11-20T09:00:00Z", 1, "2026-11-20T10:00:00Z", 2, "2026-11-20T11:00:00Z", 6), Points(data.ChartDatas[1]));

            Find<ComboBox>("reportTypeCbx").SelectedIndex = Monthly;
            SetRange("2026-11-20T00:00:00Z", "2026-11-22T00:00:00Z");
            data = Search();
            // The range now reaches the 12:00 line, so the first day sums 1+3+4+2+5+7 = 22 in and
            // 2+0+1+2+6+7 = 18 out.
            Assert.Equal(Expected("MM/dd", "2026-11-20T00:00:00Z", 22, "2026-11-21T00:00:00Z", 6), Points(data.ChartDatas[0]));
            Assert.Equal(Expected("MM/dd", "2026-11-20T00:00:00Z", 18, "2026-11-21T00:00:00Z", 1), Points(data.ChartDatas[1]));
        }

        [Fact]
        public void RegionalSearchSendsThoseUnderAndAtLeastTheResidenceTime()
        {
            StartCamera(
                "Hall,2,Region,2026-11-20T09:10:00Z,0,5,10",
                "Hall,2,Region,2026-11-20T09:20:00Z,0,3,40",
                "Hall,2,Region,2026-11-20T10:05:00Z,0,4,60",
                "Hall,2,Region,2026-11-20T10:30:00Z,0,2,5");
            OpenHost("Hall", "2026-11-20T09:00:00Z", "2026-11-20T11:00:00Z", Regional, Daily);

            var data = Search();
            Assert.Equal(30, data.ResidenceTime);
            // The regional series hold one point for each hour from the start through the end
            // hour, 09, 10 and 11, zero where nothing was counted, hence the filters on non-zero
            // values.
            Assert.Equal(3, data.ChartDatas[0].Count);
            // Each hour's total minus those who stayed 30 s or longer: 09:00 gives (5+3)−3 = 5 and
            // 10:00 gives (4+2)−4 = 2.
            Assert.Equal(Expected("MM/dd HH:mm", "2026-11-20T09:00:00Z", 5, "2026-11-20T10:00:00Z", 2), Points(data.ChartDatas[0].Where(p => p.Value != 0)));
            Assert.Equal(Expected("MM/dd HH:mm", "2026-11-20T09:00:00Z", 3, "2026-11-20T10:00:00Z", 4), Points(data.ChartDatas[1].Where(p => p.Value != 0)));

            // Nobody stayed 60 s: the second pass finds nothing, and all stayed under it.
            SetRange("2026-11-20T09:00:00Z", "2026-11-20T10:00:00Z");
            // Index 2, 60 s.
            Find<ComboBox>("residenceTimeCbx").SelectedIndex = 2;
            data = Search();
            Assert.Equal(Expected("MM/dd HH:mm", "2026-11-20T09:00:00Z", 8), Points(data.ChartDatas[0].Where(p => p.Value != 0)));
            Assert.Empty(data.ChartDatas[1].Where(p => p.Value != 0));
        }

        [Fact]
        public void RegionalDailySearchAcrossMidnightFillsEachHourOfTheRange()
        {
            StartCamera(
                "Hall,2,Region,2026-11-20T15:10:00Z,0,5,10",
                "Hall,2,Region,2026-11-20T22:40:00Z,0,4,40",
                "Hall,2,Region,2026-11-21T04:15:00Z,0,3,50",
                "Hall,2,Region,2026-11-21T04:45:00Z,0,2,5",
                "Hall,2,Region,2026-11-21T07:05:00Z,0,1,60");
            OpenHost("Hall", "2026-11-20T14:00:00Z", "2026-11-21T08:00:00Z", Regional, Daily);

            var data = Search();
            // 14:00 to 08:00 the next day is 18 hours, and both end hours count, which gives 19
            // points.
            Assert.Equal(19, data.ChartDatas[0].Count);
            Assert.Equal(Expected("MM/dd HH:mm", "2026-11-20T15:00:00Z", 5, "2026-11-21T04:00:00Z", 2), Points(data.ChartDatas[0].Where(p => p.Value != 0)));
            // Stays of 40, 50 and 60 s are at least 30 s, while 10 s and 5 s fall under it.
            Assert.Equal(Expected("MM/dd HH:mm", "2026-11-20T22:00:00Z", 4, "2026-11-21T04:00:00Z", 3, "2026-11-21T07:00:00Z", 1), Points(data.ChartDatas[1].Where(p => p.Value != 0)));
        }

        [Fact]
        public void RegionalMonthlySearchAcrossAMonthBoundaryFillsEachDayOfTheRange()
        {
            StartCamera(
                "Hall,2,Region,2026-11-25T10:00:00Z,0,4,40",
                "Hall,2,Region,2026-12-02T09:00:00Z,0,6,10",
                "Hall,2,Region,2026-12-02T15:00:00Z,0,2,35");
            OpenHost("Hall", "2026-11-20T00:00:00Z", "2026-12-05T00:00:00Z", Regional, Monthly);

            var data = Search();
            // 20 November to 5 December spans 15 days, and both end days count, which gives 16
            // points.
            Assert.Equal(16, data.ChartDatas[0].Count);
            Assert.Equal(Expected("MM/dd", "2026-12-02T00:00:00Z", 6), Points(data.ChartDatas[0].Where(p => p.Value != 0)));
            Assert.Equal(Expected("MM/dd", "2026-11-25T00:00:00Z", 4, "2026-12-02T00:00:00Z", 2), Points(data.ChartDatas[1].Where(p => p.Value != 0)));
        }

        [Fact]
        public void InputChecksAndFailuresGiveTheirNoticeAndClearTheChart()
        {
            StartCamera("Entrance,1,Line,2026-11-20T08:10:00Z,1,2,0", "Storage,,Line,2026-11-20T08:10:00Z,1,1,0");
            Action<string> assertCleared = notice =>
            {
                // A rejected search sends the chart exactly one message, with null data.
                Assert.Null(Search());
                Assert.Single(_chartMessages);
                Assert.Equal(notice, Find<Label>("notificationLbl").Text);
            };

            OpenHost(null, "2026-11-20T08:00:00Z", "2026-11-20T09:00:00Z", Line, Daily);
            assertCleared("Please select the searching camera");

            // Storage's record has an empty channel, so its camera item has no Channel property.
            // The test expects an empty notice here.
            OpenHost("Storage", "2026-11-20T08:00:00Z", "2026-11-20T09:00:00Z", Line, Daily);
            assertCleared("");

            OpenHost("Entrance", "2026-11-20T09:00:00Z", "2026-11-20T09:00:00Z", Line, Daily);
            assertCleared("The end dateTime must greater start dateTime");
            // One minute over 24 hours.
            SetRange("2026-11-20T08:00:00Z", "2026-11-21T08:01:00Z");
            assertCleared("The time range must within 24h with daily report");
            Find<ComboBox>("reportTypeCbx").SelectedIndex = Monthly;
            // 1 November to 3 December is 32 days.
            SetRange("2026-11-01T00:00:00Z", "2026-12-03T00:00:00Z");
            assertCleared("The time range must within 31 day with monthly report");
            // A valid range with no records in it.
            SetRange("2026-11-21T00:00:00Z", "2026-11-22T00:00:00Z");
            assertCleared("The time period no data");

            // Device replies: a failed one ends the search and clears the chart; a malformed one
            // ends it too.
            _chartMessages.Clear();
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.Control.DriverResponse, new DriverResponseData { Success = false }));
            Assert.Null(_chartMessages.Single().Data);
            Assert.Equal("Search failed", Find<Label>("notificationLbl").Text);
            // Disabled first, so that the check below shows the malformed reply turned the button
            // back on.
            Find<Button>("searchBtn").Enabled = false;
            // An unclosed element that cannot be read as a result page.
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.Control.DriverResponse, new DriverResponseData { Success = true, Response = "<GetPeopleCountResultResponse>" }));
            Assert.Equal("Search failed", Find<Label>("notificationLbl").Text);
            Assert.True(Find<Button>("searchBtn").Enabled);
        }

        [Fact]
        public void ChartViewDrawsTheSeriesItIsSentAndClearsOnTheEmptyMessage()
        {
            OpenHost(null, "2026-11-20T08:00:00Z", "2026-11-20T09:00:00Z", Line, Daily);
            var chart = _host.ViewItems[1];
            Func<int, int, int[]> drawnColumnPixels = (inValue, outValue) =>
            {
                // One label with an In series and an Out series, each holding a single value.
                var series = new[] { inValue, outValue }.Select(v => new ObservableCollection<KeyValuePair<string, int>> { new KeyValuePair<string, int>("11/20 08:00", v) });
                // A negative value sends null data, which clears the chart.
                EnvironmentManager.Instance.SendMessage(new Message(DHPeopleCountingDefinition.SearchPeopleCountData,
                    inValue < 0 ? null : new PluginIntenalData.PeopleCountData(0, "2026/11/20 08:00-2026/11/20 09:00", series.ToList())));
                using (var bitmap = new Bitmap(chart.Width, chart.Height))
                {
                    chart.DrawToBitmap(bitmap, chart.ClientRectangle);
                    var pixels = Enumerable.Range(0, bitmap.Width * bitmap.Height).Select(i => bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width).ToArgb()).ToList();
                    // Counts the pixels in the two series colours. The legend swatches use these
                    // colours too, but each swatch is the same size, so it adds the same count to
                    // both series.
                    return new[] { Color.SteelBlue, Color.DarkOrange }.Select(c => pixels.Count(p => p == c.ToArgb())).ToArray();
                }
            };

            var drawn = drawnColumnPixels(8, 2);
            // The scale maximum is (8+3)/4*4 = 8, so the In column fills the plot height and the
            // Out column fills a quarter of it.
            Assert.True(drawn[0] > drawn[1] && drawn[1] > 0);
            // With no data, OnPaint returns before drawing anything, including the legend.
            Assert.Equal(new[] { 0, 0 }, drawnColumnPixels(-1, -1));
        }

        [Fact]
        public void RuleTypeTurnsTheResidenceTimeOnOnlyForTheRegionalRule()
        {
            OpenHost(null, "2026-11-20T08:00:00Z", "2026-11-20T09:00:00Z", Regional, Daily);
            Assert.True(Find<ComboBox>("residenceTimeCbx").Enabled);
            Find<ComboBox>("ruleTypeCbx").SelectedIndex = Line;
            Assert.False(Find<ComboBox>("residenceTimeCbx").Enabled);
        }

        [Fact]
        public void SwitchingTheViewRestoresTheSearchSettings()
        {
            StartCamera("Hall,2,Region,2026-11-20T08:10:00Z,0,2,5");
            OpenHost("Hall", "2026-11-20T08:00:00Z", "2026-11-20T09:00:00Z", Regional, Daily);
            SetRange("2026-11-01T06:00:00Z", "2026-11-15T18:00:00Z");
            Find<ComboBox>("reportTypeCbx").SelectedIndex = Monthly;
            Find<ComboBox>("residenceTimeCbx").SelectedIndex = 2;
            Find<ComboBox>("ruleTypeCbx").SelectedIndex = Line;
            var oldSearchPanel = _host.ViewItems[0];

            // The menu item closes the old view items and creates new ones. The new panel's
            // controls can only come from the settings the old panel saved when it closed.
            _host.MainMenuStrip.Items[0].PerformClick();

            Assert.NotSame(oldSearchPanel, _host.ViewItems[0]);
            Assert.Equal("Hall", Find<Button>("selectCameraButton").Text);
            Assert.Equal(Local("2026-11-01T06:00:00Z"), Find<DateTimePicker>("startDateTimePicker").Value);
            Assert.Equal(Local("2026-11-15T18:00:00Z"), Find<DateTimePicker>("endDateTimePicker").Value);
            Assert.Equal(Monthly, Find<ComboBox>("reportTypeCbx").SelectedIndex);
            Assert.Equal(2, Find<ComboBox>("residenceTimeCbx").SelectedIndex);
            Assert.Equal(Line, Find<ComboBox>("ruleTypeCbx").SelectedIndex);
        }
    }
}
