/*
 * Runs a historical people-count search against one camera and hands the results to a chart. The
 * user picks a camera, time range, report type, rule type and residence time; searchBtn_Click
 * checks them, clears the result lists, fills zero-valued time slots for the regional rule, and
 * sends an XML search-start request as a driver command. DeviceResponseReceiver then works through
 * the replies: a token reply triggers a page request, pages marked "Searching" are merged and the
 * next page is requested, and the final page either finishes the search or, on the first regional
 * pass, starts a second pass that uses the residence time. The finished series are broadcast as a
 * SearchPeopleCountData message. Init registers the receiver and restores saved settings, and
 * Close unregisters it and saves the settings into the static fields of
 * PeopleCountingHistoricalData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.UI;


namespace DHPeopleCounting.Client
{
    public partial class DHPeopleCountingViewItemUserControl : ViewItemUserControl
    {
        #region private fields
        /// <summary>
        /// Replaced by the picker's choice or by the settings restored in Init. searchBtn_Click
        /// checks the item and its FQID before searching, its "Channel" property feeds every start
        /// request, and it is the target of each driver command.
        /// </summary>
        private Item _selectedCamera = new Item();
        /// <summary>
        /// Set from the start reply and sent back in every page request. It keeps its value until
        /// the next start reply overwrites it, so the second regional pass continues with the token
        /// that pass receives.
        /// </summary>
        private int _searchToken = 0;
        /// <summary>
        /// Line-rule series of InsideSubtotal values. One entry is added per returned point, in
        /// arrival order, keyed by the point's local time label; no slot matching is done.
        /// </summary>
        readonly ObservableCollection<KeyValuePair<string, int>> peopleInList = new ObservableCollection<KeyValuePair<string, int>>();
        /// <summary>
        /// Line-rule series of OutsideSubtotal values, filled point for point alongside
        /// peopleInList, so both series have the same keys.
        /// </summary>
        readonly ObservableCollection<KeyValuePair<string, int>> peopleOutList = new ObservableCollection<KeyValuePair<string, int>>();
        /// <summary>
        /// First regional pass, searched with MinStayTime 0. searchBtn_Click pre-fills one
        /// zero-valued slot per hour or day, and each returned point overwrites the slot that
        /// matches its time.
        /// </summary>
        readonly ObservableCollection<KeyValuePair<string, int>> peopleGreater0List = new ObservableCollection<KeyValuePair<string, int>>();
        /// <summary>
        /// Second regional pass, searched with the residence time as MinStayTime. It gets the same
        /// slot keys as peopleGreater0List, which lets the two lists be subtracted index by index
        /// at the end.
        /// </summary>
        readonly ObservableCollection<KeyValuePair<string, int>> peopleGreaterLimitList = new ObservableCollection<KeyValuePair<string, int>>();
        #endregion
        /// <summary>
        /// Handles returned by RegisterReceiver in Init. Close unregisters each one and clears the
        /// list, so a later Init does not leave a stale registration in place.
        /// </summary>
        private List<object> _messageRegistrationObjects = new List<object>();
        /// <summary>
        /// Appended after "POST:" to form the Command of every driver request this control sends.
        /// </summary>
        public static readonly string GetPeopleCountingDataURL = "onvif/PrivateExt_service";
        /// <summary>
        /// These texts are both the combo items and the values that SelectedItem is compared
        /// against to choose the slot format and the request's report type, so the item text and
        /// the comparison must match.
        /// </summary>
        public static readonly string DailyReport = "Daily Report";
        public static readonly string MonthlyReport = "Monthly Report";
        public static readonly string YearlyReport = "Yearly Report";
        public static readonly string RegionalRuleType = "Regional Count";
        public static readonly string LineRuleType = "Line Count";
        /// <summary>
        /// Set by searchBtn_Click to the searched range and passed unchanged in the chart payload.
        /// It uses date and time for the daily report and date only for the monthly report.
        /// </summary>
        private string axisXTitle = string.Empty;
        /// <summary>
        /// True only while the first regional pass is running. It decides whether regional points
        /// go into peopleGreater0List or into peopleGreaterLimitList, and it is cleared just before
        /// the second pass is sent.
        /// </summary>
        private bool _isNeedSearchAgain { get; set; } = false;

        #region constructor
        /// <summary>
        /// Sets up the date formats, a default one-hour range ending at the current whole hour, and
        /// the combo items with their first entries selected.
        /// </summary>
        public DHPeopleCountingViewItemUserControl()
        {
            InitializeComponent();
            //DateTime
            startDateTimePicker.CustomFormat = "yyyy/MM/dd HH:mm";
            endDateTimePicker.CustomFormat = "yyyy/MM/dd HH:mm";
            var datetimeNow = DateTime.Now;
            // The top of the current hour. For example, 14:37:22 becomes 14:00:00 and the start
            // becomes 13:00:00.
            endDateTimePicker.Value = datetimeNow.Date.AddHours(datetimeNow.Hour);// to get minute hour back to 0
            startDateTimePicker.Value = endDateTimePicker.Value.AddHours(-1);

            //RuleType
            reportTypeCbx.Items.Add(DailyReport);
            reportTypeCbx.Items.Add(MonthlyReport);
            // Close saves and Init restores selected indexes rather than texts, so the order of
            // items added here is part of the saved state: 0 is daily and 1 is monthly.
            reportTypeCbx.SelectedIndex = 0;
            // Index 0 is regional and index 1 is line. Selecting index 0 raises
            // ruleTypeCbx_SelectedIndexChanged, which enables the residence-time box.
            ruleTypeCbx.Items.Add(DeviceMessageXML.GetPeopleCountSendMsg.RuleTypeRegional);
            ruleTypeCbx.Items.Add(DeviceMessageXML.GetPeopleCountSendMsg.RuleTypeLine);
            ruleTypeCbx.SelectedIndex = 0;

            // The digits of the chosen text become the second pass's MinStayTime, for example
            // "30s" gives 30. Any new entry must contain digits that fit in a byte, because the
            // digits are parsed with byte.Parse.
            residenceTimeCbx.Items.Add("5s");
            residenceTimeCbx.Items.Add("30s");
            residenceTimeCbx.Items.Add("60s");
            residenceTimeCbx.SelectedIndex = 0;
            // Lets the client apply its theme to this control and its child controls.
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
        }

        /// <summary>
        /// Opens a camera-only picker over the system hierarchy. Only an OK result replaces the
        /// camera and the button caption; cancelling keeps the previous choice.
        /// </summary>
        private void selectCameraButton_Click(object sender, EventArgs e)
        {
            ItemPickerForm itemPickerForm = new ItemPickerForm();
            itemPickerForm.KindFilter = Kind.Camera;
            itemPickerForm.AutoAccept = true;
            itemPickerForm.Init(Configuration.Instance.GetItems(ItemHierarchy.SystemDefined));
            if (itemPickerForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _selectedCamera = itemPickerForm.SelectedItem;
                selectCameraButton.Text = _selectedCamera.Name;
            }
        }
        #endregion

        #region override of PluginUserControl methods
        /// <summary>
        /// Registers for driver responses and restores the previously used search settings.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // The filter matches every driver response, not only replies to this control's
            // requests. DeviceResponseReceiver therefore tells people-count replies apart by
            // searching the response text.
            _messageRegistrationObjects.Add(EnvironmentManager.Instance.RegisterReceiver(DeviceResponseReceiver, new MessageIdFilter(MessageId.Control.DriverResponse)));

            // Settings are restored only after an earlier Close has saved a camera. The saved
            // combo indexes must still be valid for the lists built in the constructor.
            if (PeopleCountingHistoricalData.selectedItem != null)
            {
                _selectedCamera = PeopleCountingHistoricalData.selectedItem;
                selectCameraButton.Text = PeopleCountingHistoricalData.selectedItem.Name;

                startDateTimePicker.Value = PeopleCountingHistoricalData.startDateTime;
                endDateTimePicker.Value = PeopleCountingHistoricalData.endDateTime;
                ruleTypeCbx.SelectedIndex = PeopleCountingHistoricalData.ruleType;
                reportTypeCbx.SelectedIndex = PeopleCountingHistoricalData.reportType;
                residenceTimeCbx.SelectedIndex = PeopleCountingHistoricalData.residenceTime;
            }
        }

        /// <summary>
        /// Unregisters the response handler first, so no late reply changes the controls, and then
        /// saves the current camera, range and selections for the next instance.
        /// </summary>
        public override void Close()
        {
            foreach (var messageReceiver in _messageRegistrationObjects) 
            {
                EnvironmentManager.Instance.UnRegisterReceiver(messageReceiver);
            }
            _messageRegistrationObjects.Clear();

            // These static fields outlive this control, and Init reads them back when the view
            // item is opened again.
            PeopleCountingHistoricalData.selectedItem = _selectedCamera;
            PeopleCountingHistoricalData.startDateTime = startDateTimePicker.Value;
            PeopleCountingHistoricalData.endDateTime = endDateTimePicker.Value;
            PeopleCountingHistoricalData.reportType = reportTypeCbx.SelectedIndex;
            PeopleCountingHistoricalData.ruleType = ruleTypeCbx.SelectedIndex;
            PeopleCountingHistoricalData.residenceTime = residenceTimeCbx.SelectedIndex;

            base.Close();
        }
        /// <summary>
        /// Passes a double click on the control on to the view item through the base class.
        /// </summary>
        private void ViewItemUserControlDoubleClick(object sender, EventArgs e)
        {
            FireDoubleClickEvent();
        }

        /// <summary>
        /// if this method returns false, then the caption bar of the view item is hidden.
        /// </summary>
        public override bool ShowToolbar
        {
            get
            {
                // Always false, so the view item is shown without its caption bar.
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Starts a search. The Search button stays disabled until a later step calls EnableButton,
        /// either on a rejected input here or when DeviceResponseReceiver ends the search with
        /// data, no data or a failure.
        /// </summary>
        private void searchBtn_Click(object sender, EventArgs e)
        {
            DisableButton();
            ShowNotification(string.Empty);
            // Each rejection path shows a message, sends an empty chart message and re-enables
            // Search before it returns.
            if (_selectedCamera == null || _selectedCamera.FQID == null)
            {
                ShowNotification("Please select the searching camera");
                SendClearChartMessage();
                EnableButton();
                return;
            }
            else if (endDateTimePicker.Value <= startDateTimePicker.Value)
            {
                ShowNotification("The end dateTime must greater start dateTime");
                SendClearChartMessage();
                EnableButton();
                return;
            }

            // All four lists are cleared on every search so that points from a previous search
            // never mix into the new series.
            peopleGreater0List.Clear();
            peopleGreaterLimitList.Clear();
            peopleInList.Clear();
            peopleOutList.Clear();

            if ((string)reportTypeCbx.SelectedItem == DailyReport)
            {
                var timeSpan = endDateTimePicker.Value - startDateTimePicker.Value;
                // Daily searches allow at most 24 hours. For example, 08:00 to 08:00 on the next
                // day gives exactly 24 and is allowed, while 08:00 to 08:30 on the next day gives
                // 24.5 and is rejected.
                if (timeSpan.TotalHours > 24)
                {
                    ShowNotification("The time range must within 24h with daily report");
                    SendClearChartMessage();
                    EnableButton();
                    return;
                }

                // The axis title shows the full date and time of both ends for the daily report.
                axisXTitle = ($"{startDateTimePicker.Value.ToString("yyyy/MM/dd HH:mm")}-{endDateTimePicker.Value.ToString("yyyy/MM/dd HH:mm")}");
                if ((string)ruleTypeCbx.SelectedItem == DeviceMessageXML.GetPeopleCountSendMsg.RuleTypeRegional)
                {
                    // Builds one slot per hour, from the start rounded down to the hour up to the
                    // end, inclusive. For example, with start 13:20 and end 15:30 the span from
                    // 13:00 is 2.5 hours, so i runs 0, 1 and 2, giving the slots 13:00, 14:00 and
                    // 15:00.
                    for (var i = 0; i <= (endDateTimePicker.Value - startDateTimePicker.Value.Date.AddHours(startDateTimePicker.Value.Hour)).TotalHours; ++i)
                    {
                        // Both regional lists get identical "MM/dd HH:mm" keys with zero values.
                        // Replies find their slot later by the "MM/dd HH" prefix.
                        peopleGreater0List.Add(new KeyValuePair<string, int>(new DateTime(startDateTimePicker.Value.Year,
                            startDateTimePicker.Value.Month,
                            startDateTimePicker.Value.Day, startDateTimePicker.Value.Hour, 0, 0).AddHours(i).ToString("MM/dd HH:mm"), 0));
                        peopleGreaterLimitList.Add(new KeyValuePair<string, int>(new DateTime(startDateTimePicker.Value.Year,
                            startDateTimePicker.Value.Month,
                            startDateTimePicker.Value.Day, startDateTimePicker.Value.Hour, 0, 0).AddHours(i).ToString("MM/dd HH:mm"), 0));
                    }
                }
            }
            else if ((string)reportTypeCbx.SelectedItem == MonthlyReport)
            {
                var timeSpan = endDateTimePicker.Value - startDateTimePicker.Value;
                // Monthly searches allow at most 31 days, measured on the full date-times rather
                // than on whole dates.
                if (timeSpan.TotalDays > 31)
                {
                    ShowNotification("The time range must within 31 day with monthly report");
                    EnableButton();
                    SendClearChartMessage();
                    return;
                }

                // The axis title shows dates only for the monthly report.
                axisXTitle = ($"{startDateTimePicker.Value.ToString("yyyy/MM/dd")}-{endDateTimePicker.Value.ToString("yyyy/MM/dd")}");
                if ((string)ruleTypeCbx.SelectedItem == DeviceMessageXML.GetPeopleCountSendMsg.RuleTypeRegional)
                {
                    // Builds one slot per calendar day, both ends included. For example, a range
                    // from 05/01 22:00 to 05/03 01:00 spans 2 whole dates, giving the slots 05/01,
                    // 05/02 and 05/03.
                    for (var i = 0; i <= (endDateTimePicker.Value.Date - startDateTimePicker.Value.Date).TotalDays; ++i)
                    {
                        // Day slots are keyed "MM/dd". Monthly replies find their slot by matching
                        // that text.
                        peopleGreater0List.Add(new KeyValuePair<string, int>(new DateTime(startDateTimePicker.Value.Year,
                            startDateTimePicker.Value.Month,
                            startDateTimePicker.Value.Day).AddDays(i).ToString("MM/dd"), 0));
                        peopleGreaterLimitList.Add(new KeyValuePair<string, int>(new DateTime(startDateTimePicker.Value.Year,
                            startDateTimePicker.Value.Month,
                            startDateTimePicker.Value.Day).AddDays(i).ToString("MM/dd"), 0));
                    }
                }
            }
            // The regional rule always starts with the first pass. The line rule needs only one
            // search, so the flag is false for it.
            _isNeedSearchAgain = ((string)ruleTypeCbx.SelectedItem == DeviceMessageXML.GetPeopleCountSendMsg.RuleTypeRegional);

            var driverCommandData = new DriverCommandData();
            try
            {
                var searchPeopleCountMessage = new DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountStart.Envelope
                {
                    Body = new DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountStart.EnvelopeBody
                    {
                        SearchPeopleCount = new DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountStart.SearchPeopleCount()
                    }
                };
                // The local picker values are converted to UTC before they are formatted for the
                // device.
                searchPeopleCountMessage.Body.SearchPeopleCount.StartTime = DeviceMessageXML.GetDateTimeString(startDateTimePicker.Value.ToUniversalTime());
                searchPeopleCountMessage.Body.SearchPeopleCount.EndTime = DeviceMessageXML.GetDateTimeString(endDateTimePicker.Value.ToUniversalTime());
                // Any rule text other than the regional one is sent as the line rule.
                searchPeopleCountMessage.Body.SearchPeopleCount.RuleType = (string)ruleTypeCbx.SelectedItem == DeviceMessageXML.GetPeopleCountSendMsg.RuleTypeRegional ? DeviceMessageXML.PeopleCountMetadata.RuleTypeRegional : DeviceMessageXML.PeopleCountMetadata.RuleTypeLine;
                // Any report other than daily is sent as the month report type.
                searchPeopleCountMessage.Body.SearchPeopleCount.ReportType = (string)reportTypeCbx.SelectedItem == DailyReport ? DeviceMessageXML.GetPeopleCountSendMsg.ReportTypeDay : DeviceMessageXML.GetPeopleCountSendMsg.ReportTypeMonth;
                var channelStr = string.Empty;
                // A missing or non-numeric "Channel" value makes int.Parse throw, and the catch
                // below then ends the attempt.
                _selectedCamera.Properties.TryGetValue("Channel", out channelStr);
                searchPeopleCountMessage.Body.SearchPeopleCount.channel = (byte)int.Parse(channelStr);
                // The first search counts everyone regardless of stay time. The second regional
                // pass repeats this request with the residence time in its place.
                searchPeopleCountMessage.Body.SearchPeopleCount.MinStayTime = 0;
                driverCommandData.Parameter = DeviceMessageXML.SerializeXml(searchPeopleCountMessage);
            }catch(Exception)
            {
                SendClearChartMessage();
                EnableButton();
                return;
            }
            driverCommandData.Command = @"POST:" + GetPeopleCountingDataURL;
            // The camera item is attached to the command together with the camera's FQID used as
            // destination below.
            driverCommandData.SyncObject = _selectedCamera;

            var fqid = _selectedCamera != null ? _selectedCamera.FQID : null;
            // The reply comes back as a DriverResponse message and is handled by
            // DeviceResponseReceiver.
            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.DriverCommand, driverCommandData), fqid);
        }

        /// <summary>
        /// Broadcasts a message with the ExportChartReceiver id and no data; this control does not
        /// handle that message itself.
        /// </summary>
        private void exportBtn_Click(object sender, EventArgs e)
        {
            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(DHPeopleCountingDefinition.ExportChartReceiver));
        }

        /// <summary>
        /// Moves the search forward one step per driver response, choosing the step by looking for
        /// element names in the raw response text. The steps are: store the token, merge a page and
        /// request the next one, or handle the final page. It always returns null.
        /// </summary>
        public object DeviceResponseReceiver(VideoOS.Platform.Messaging.Message message, FQID sender, FQID related)
        {
            var driverResponseData = message.Data as DriverResponseData;

            // A missing or unsuccessful response ends the search: the chart is cleared, a failure
            // message is shown and Search is enabled again.
            if (driverResponseData == null || !driverResponseData.Success)
            {
                SendClearChartMessage();
                ShowNotification("Search failed");
                EnableButton();
                return null;
            }

            try
            {
                // A start reply carries the token. It is stored, and the first page of results is
                // requested with it.
                if (driverResponseData.Response.Contains("SearchToken") && driverResponseData.Response.Contains("SearchPeopleCountResponse"))
                {
                    var receiveMsg = DeviceMessageXML.DeserializeXml(driverResponseData.Response, typeof(DeviceMessageXML.GetPeopleCountRecvMsg.RecvTokenMsg.Envelope)) as DeviceMessageXML.GetPeopleCountRecvMsg.RecvTokenMsg.Envelope;
                    _searchToken = receiveMsg.Body.SearchPeopleCountResponse.SearchToken;
                    var sendMessage = new DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountContinue.Envelope()
                    {
                        Body = new DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountContinue.EnvelopeBody()
                        {
                            GetPeopleCountResult = new DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountContinue.GetPeopleCountResult()
                        }
                    };
                    sendMessage.Body.GetPeopleCountResult.SearchToken = _searchToken;
                    DriverCommandData driverCommandData = new DriverCommandData();
                    driverCommandData.Command = @"POST:" + GetPeopleCountingDataURL;
                    driverCommandData.Parameter = DeviceMessageXML.SerializeXml(sendMessage);
                    driverCommandData.SyncObject = _selectedCamera;
                    EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.DriverCommand, driverCommandData), _selectedCamera != null ? _selectedCamera.FQID : null);
                }
                else if (driverResponseData.Response.Contains("GetPeopleCountResultResponse"))
                {
                    // A result page. If deserialization yields null, the later property access
                    // throws and the outer catch reports the failure.
                    var receiveMsg = DeviceMessageXML.DeserializeXml(driverResponseData.Response, typeof(DeviceMessageXML.GetPeopleCountRecvMsg.RecvPeopleListMsg.Envelope)) as DeviceMessageXML.GetPeopleCountRecvMsg.RecvPeopleListMsg.Envelope;
                    if (receiveMsg.Body.GetPeopleCountResultResponse == null)
                    {
                        ShowNotification("Search failed");
                        EnableButton();
                        return null;
                    }
                    // The text "Searching" anywhere in the response marks a page that is not the
                    // last one. Its points are merged, and the next page is requested with the
                    // same token.
                    if (driverResponseData.Response.Contains("Searching"))
                    {
                        foreach (var dataPoint in receiveMsg.Body.GetPeopleCountResultResponse.ResultList)
                        {
                            // Line-rule points are appended as they arrive, labelled by hour for
                            // daily reports and by day for monthly reports.
                            if (receiveMsg.Body.GetPeopleCountResultResponse.RuleType == DeviceMessageXML.PeopleCountMetadata.RuleTypeLine)
                            {
                                if ((string)reportTypeCbx.SelectedItem == DailyReport)
                                {
                                    peopleInList.Add(new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd HH:mm"), (int)dataPoint.InsideSubtotal));
                                    peopleOutList.Add(new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd HH:mm"), (int)dataPoint.OutsideSubtotal));
                                }
                                else if ((string)reportTypeCbx.SelectedItem == MonthlyReport)
                                {
                                    peopleInList.Add(new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd"), (int)dataPoint.InsideSubtotal));
                                    peopleOutList.Add(new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd"), (int)dataPoint.OutsideSubtotal));
                                }
                            }
                            // Regional points overwrite pre-filled slots. Which list they go into
                            // depends on the pass, as set by _isNeedSearchAgain.
                            if (receiveMsg.Body.GetPeopleCountResultResponse.RuleType == DeviceMessageXML.PeopleCountMetadata.RuleTypeRegional)
                            {
                                if (_isNeedSearchAgain == true)
                                {
                                    if ((string)reportTypeCbx.SelectedItem == DailyReport)
                                    {
                                        // Finds the slot by date and hour. For example, local
                                        // 05/12 14:00 searches for "05/12 14", which matches
                                        // "05/12 14:00". If no slot matches, First throws and the
                                        // outer catch reports "Search failed".
                                        var index = peopleGreater0List.IndexOf(peopleGreater0List.First(p => p.Key.StartsWith(dataPoint.DateTime.ToLocalTime().ToString("MM/dd HH"))));
                                        peopleGreater0List.RemoveAt(index);
                                        // The slot stays in the same position but takes the
                                        // point's own time as its key, for example "05/12 14:00"
                                        // for a point at 14:00 local time.
                                        peopleGreater0List.Insert(index, new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd HH:mm"), (int)dataPoint.OutsideSubtotal));
                                    }
                                    else if ((string)reportTypeCbx.SelectedItem == MonthlyReport)
                                    {
                                        // Day slots have keys of exactly "MM/dd", so this match
                                        // selects the slot for the point's local date.
                                        var index = peopleGreater0List.IndexOf(peopleGreater0List.First(p => p.Key.Contains(dataPoint.DateTime.ToLocalTime().ToString("MM/dd"))));
                                        peopleGreater0List.RemoveAt(index);
                                        peopleGreater0List.Insert(index, new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd"), (int)dataPoint.OutsideSubtotal));
                                    }
                                }
                                else
                                {
                                    if ((string)reportTypeCbx.SelectedItem == DailyReport)
                                    {
                                        // The second pass matches slots the same way as the first
                                        // pass, but into peopleGreaterLimitList.
                                        var index = peopleGreaterLimitList.IndexOf(peopleGreaterLimitList.First(p => p.Key.StartsWith(dataPoint.DateTime.ToLocalTime().ToString("MM/dd HH"))));
                                        peopleGreaterLimitList.RemoveAt(index);
                                        peopleGreaterLimitList.Insert(index, new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd HH:mm"), (int)dataPoint.OutsideSubtotal));
                                    }
                                    else if ((string)reportTypeCbx.SelectedItem == MonthlyReport)
                                    {
                                        var index = peopleGreaterLimitList.IndexOf(peopleGreaterLimitList.First(p => p.Key.Contains(dataPoint.DateTime.ToLocalTime().ToString("MM/dd"))));
                                        peopleGreaterLimitList.RemoveAt(index);
                                        peopleGreaterLimitList.Insert(index, new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd"), (int)dataPoint.OutsideSubtotal));
                                    }
                                }
                            }
                        }
                        // Asks for the next page with the stored token. The reply comes back
                        // through this method again.
                        var sendContinueMessage = new DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountContinue.Envelope()
                        {
                            Body = new DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountContinue.EnvelopeBody()
                            {
                                GetPeopleCountResult = new DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountContinue.GetPeopleCountResult()
                            }
                        };
                        sendContinueMessage.Body.GetPeopleCountResult.SearchToken = _searchToken;
                        var driverCommandData = new DriverCommandData();
                        driverCommandData.Command = @"POST:" + GetPeopleCountingDataURL;
                        driverCommandData.Parameter = DeviceMessageXML.SerializeXml(sendContinueMessage);
                        driverCommandData.SyncObject = _selectedCamera;

                        var fqid = _selectedCamera != null ? _selectedCamera.FQID : null;
                        EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.DriverCommand, driverCommandData), fqid);
                    }
                    else
                    {
                        // The last page must have at least one point. If not, the search ends with
                        // a "no data" notice, and for the regional rule the second pass is not
                        // started. An empty second regional pass only means that nobody stayed as
                        // long as the residence time, so its zero-valued slots are kept.
                        if ((receiveMsg.Body.GetPeopleCountResultResponse.ResultList == null || receiveMsg.Body.GetPeopleCountResultResponse.ResultList.Length < 1)
                            && (_isNeedSearchAgain || receiveMsg.Body.GetPeopleCountResultResponse.RuleType != DeviceMessageXML.PeopleCountMetadata.RuleTypeRegional))
                        {
                            SendClearChartMessage();
                            EnableButton();
                            ShowNotification("The time period no data");
                            return null;
                        }
                        // The final page's points are merged exactly as the points of the earlier
                        // pages.
                        foreach (var dataPoint in receiveMsg.Body.GetPeopleCountResultResponse.ResultList)
                        {
                            if (receiveMsg.Body.GetPeopleCountResultResponse.RuleType == DeviceMessageXML.PeopleCountMetadata.RuleTypeLine)
                            {
                                if ((string)reportTypeCbx.SelectedItem == DailyReport)
                                {
                                    peopleInList.Add(new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd HH:mm"), (int)dataPoint.InsideSubtotal));
                                    peopleOutList.Add(new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd HH:mm"), (int)dataPoint.OutsideSubtotal));
                                }
                                else if ((string)reportTypeCbx.SelectedItem == MonthlyReport)
                                {
                                    peopleInList.Add(new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd"), (int)dataPoint.InsideSubtotal));
                                    peopleOutList.Add(new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd"), (int)dataPoint.OutsideSubtotal));
                                }
                            }
                            if (receiveMsg.Body.GetPeopleCountResultResponse.RuleType == DeviceMessageXML.PeopleCountMetadata.RuleTypeRegional)
                            {
                                if (_isNeedSearchAgain == true)
                                {
                                    if ((string)reportTypeCbx.SelectedItem == DailyReport)
                                    {
                                        var index = peopleGreater0List.IndexOf(peopleGreater0List.First(p => p.Key.StartsWith(dataPoint.DateTime.ToLocalTime().ToString("MM/dd HH"))));
                                        peopleGreater0List.RemoveAt(index);
                                        peopleGreater0List.Insert(index, new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd HH:mm"), (int)dataPoint.OutsideSubtotal));
                                    }
                                    else if ((string)reportTypeCbx.SelectedItem == MonthlyReport)
                                    {
                                        var index = peopleGreater0List.IndexOf(peopleGreater0List.First(p => p.Key.Contains(dataPoint.DateTime.ToLocalTime().ToString("MM/dd"))));
                                        peopleGreater0List.RemoveAt(index);
                                        peopleGreater0List.Insert(index, new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd"), (int)dataPoint.OutsideSubtotal));
                                    }
                                }
                                else
                                {
                                    if ((string)reportTypeCbx.SelectedItem == DailyReport)
                                    {
                                        var index = peopleGreaterLimitList.IndexOf(peopleGreaterLimitList.First(p => p.Key.StartsWith(dataPoint.DateTime.ToLocalTime().ToString("MM/dd HH"))));
                                        peopleGreaterLimitList.RemoveAt(index);
                                        peopleGreaterLimitList.Insert(index, new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd HH:mm"), (int)dataPoint.OutsideSubtotal));
                                    }
                                    else if ((string)reportTypeCbx.SelectedItem == MonthlyReport)
                                    {
                                        var index = peopleGreaterLimitList.IndexOf(peopleGreaterLimitList.First(p => p.Key.Contains(dataPoint.DateTime.ToLocalTime().ToString("MM/dd"))));
                                        peopleGreaterLimitList.RemoveAt(index);
                                        peopleGreaterLimitList.Insert(index, new KeyValuePair<string, int>(dataPoint.DateTime.ToLocalTime().ToString("MM/dd"), (int)dataPoint.OutsideSubtotal));
                                    }
                                }
                            }
                        }

                        // The line rule has no residence time, so 0 is sent in the chart payload
                        // for it.
                        byte residenceTimeByte = 0;
                        var chartDatas = new List<ObservableCollection<KeyValuePair<string, int>>>();
                        // For the line rule, the chart receives two series in this order: in, then
                        // out.
                        if (receiveMsg.Body.GetPeopleCountResultResponse.RuleType == DeviceMessageXML.PeopleCountMetadata.RuleTypeLine)
                        {
                            chartDatas.Add(peopleInList);
                            chartDatas.Add(peopleOutList);
                            residenceTimeByte = 0;
                        }

                        if (receiveMsg.Body.GetPeopleCountResultResponse.RuleType == DeviceMessageXML.PeopleCountMetadata.RuleTypeRegional)
                        {
                            // Removes everything that is not a digit from the chosen text, for
                            // example "60s" becomes "60", which byte.Parse turns into 60.
                            var residenceTimeStr = System.Text.RegularExpressions.Regex.Replace((string)residenceTimeCbx.SelectedItem, "[^0-9]+", "");
                            residenceTimeByte = byte.Parse(residenceTimeStr);

                            // The first regional pass is complete. The same search is started
                            // again with MinStayTime set to the residence time, and the method
                            // returns before any chart data is sent.
                            if (_isNeedSearchAgain == true)
                            {
                                var driverCommandData = new DriverCommandData();
                                var searchPeopleCountMessage = new DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountStart.Envelope()
                                {
                                    Body = new DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountStart.EnvelopeBody()
                                    {
                                        SearchPeopleCount = new DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountStart.SearchPeopleCount()
                                    }
                                };
                                searchPeopleCountMessage.Body.SearchPeopleCount.StartTime = DeviceMessageXML.GetDateTimeString(startDateTimePicker.Value.ToUniversalTime());
                                searchPeopleCountMessage.Body.SearchPeopleCount.EndTime = DeviceMessageXML.GetDateTimeString(endDateTimePicker.Value.ToUniversalTime());
                                searchPeopleCountMessage.Body.SearchPeopleCount.RuleType = (string)ruleTypeCbx.SelectedItem == DeviceMessageXML.GetPeopleCountSendMsg.RuleTypeRegional ? DeviceMessageXML.PeopleCountMetadata.RuleTypeRegional : DeviceMessageXML.PeopleCountMetadata.RuleTypeLine;
                                searchPeopleCountMessage.Body.SearchPeopleCount.ReportType = (string)reportTypeCbx.SelectedItem == DailyReport ? DeviceMessageXML.GetPeopleCountSendMsg.ReportTypeDay : DeviceMessageXML.GetPeopleCountSendMsg.ReportTypeMonth;
                                var channelStr = string.Empty;
                                _selectedCamera.Properties.TryGetValue("Channel", out channelStr);
                                searchPeopleCountMessage.Body.SearchPeopleCount.channel = (byte)int.Parse(channelStr);
                                searchPeopleCountMessage.Body.SearchPeopleCount.MinStayTime = residenceTimeByte;
                                driverCommandData.Parameter = DeviceMessageXML.SerializeXml(searchPeopleCountMessage);
                                driverCommandData.Command = @"POST:" + GetPeopleCountingDataURL;
                                driverCommandData.SyncObject = _selectedCamera;

                                var fqid = _selectedCamera != null ? _selectedCamera.FQID : null;
                                // Cleared before sending, so that every reply of the second pass
                                // is routed into peopleGreaterLimitList.
                                _isNeedSearchAgain = false;
                                EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.DriverCommand, driverCommandData), fqid);
                                return null;
                            }
                            else
                            {
                                // For each slot, the first-pass count minus the second-pass count,
                                // keyed by the first-pass slot. For example, 12 in total and 5 at
                                // or above the limit give 7. The loop runs up to the shorter
                                // list's length, and the two lists were pre-filled with the same
                                // number of slots.
                                var peopleDifferenceList = new ObservableCollection<KeyValuePair<string, int>>();
                                for (int i = 0, length = peopleGreater0List.Count < peopleGreaterLimitList.Count ? peopleGreater0List.Count : peopleGreaterLimitList.Count; i < length; i++)
                                {
                                    peopleDifferenceList.Add(new KeyValuePair<string, int>(peopleGreater0List[i].Key, peopleGreater0List[i].Value - peopleGreaterLimitList[i].Value));
                                }

                                // For the regional rule, the chart receives two series in this
                                // order: the difference series, then the at-or-above-limit series.
                                chartDatas.Add(peopleDifferenceList);
                                chartDatas.Add(peopleGreaterLimitList);

                            }
                             
                            
                        }

                        // The payload holds the residence time, the axis title and the ordered
                        // series.
                        var data = new PluginIntenalData.PeopleCountData(residenceTimeByte, axisXTitle, chartDatas);
                        var chartDataMessage = new VideoOS.Platform.Messaging.Message(DHPeopleCountingDefinition.SearchPeopleCountData, data);
                        EnvironmentManager.Instance.SendMessage(chartDataMessage);
                        
                        // Blocks the thread that delivered the response for 300 ms before Search
                        // is enabled again.
                        Thread.Sleep(300);

                        EnableButton();
                        ShowNotification("");
                    }

                }
                else
                {
                    // Any other response text, one that is neither a start reply nor a page, ends
                    // the search as a failure without clearing the chart.
                    EnableButton();
                    ShowNotification("Search failed");
                }
            }
            catch (Exception)
            {
                // Any exception here ends the search with a failure message. This includes a point
                // that matches no slot, a null field and a parse error. The chart is not cleared
                // on this path.
                ShowNotification("Search failed");
                EnableButton();
            }

            return null;
        }

        /// <summary>
        /// The residence time is used only by the regional rule's second pass, so its box is
        /// enabled only when the regional rule is selected.
        /// </summary>
        private void ruleTypeCbx_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((string)ruleTypeCbx.SelectedItem == DeviceMessageXML.GetPeopleCountSendMsg.RuleTypeRegional)
                residenceTimeCbx.Enabled = true;
            else
                residenceTimeCbx.Enabled = false;
        }

        /// <summary>
        /// Only Search is toggled. Export stays enabled throughout a search.
        /// </summary>
        public void EnableButton()
        {
            searchBtn.Enabled = true;
        }
        public void DisableButton()
        {
            searchBtn.Enabled = false;
        }
        /// <summary>
        /// Always shown in red. An empty string hides the previous message.
        /// </summary>
        public void ShowNotification(string notiStr)
        {
            notificationLbl.ForeColor = Color.Red;
            notificationLbl.Text = notiStr;
        }
        /// <summary>
        /// Sends the same message id as the chart data but without a payload, unlike the data
        /// message sent at the end of a search, which carries PeopleCountData.
        /// </summary>
        public void SendClearChartMessage()
        {
            var clearChartMessage = new VideoOS.Platform.Messaging.Message(DHPeopleCountingDefinition.SearchPeopleCountData);
            EnvironmentManager.Instance.SendMessage(clearChartMessage);
        }
    }
}
