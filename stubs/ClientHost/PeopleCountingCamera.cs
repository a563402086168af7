// Stand-in for the people-counting camera: it answers the plug-in's driver commands for the
// device's private service from count records, lines of "camera,channel,rule,time,in,out,stay"
// (time in UTC; a Region line counts the "out" people who stayed "stay" seconds).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DHPeopleCounting;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using Start = DHPeopleCounting.DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountStart;
using Continue = DHPeopleCounting.DeviceMessageXML.GetPeopleCountSendMsg.GetPeopleCountContinue;
using TokenMsg = DHPeopleCounting.DeviceMessageXML.GetPeopleCountRecvMsg.RecvTokenMsg;
using PeopleListMsg = DHPeopleCounting.DeviceMessageXML.GetPeopleCountRecvMsg.RecvPeopleListMsg;

namespace ClientHost
{
    public class PeopleCountingCamera
    {
        private const int PageSize = 3;
        private readonly List<string[]> _records;
        private readonly Dictionary<int, Search> _searches = new Dictionary<int, Search>();
        private int _lastToken;

        private class Search
        {
            public string RuleType;
            public Queue<DeviceMessageXML.PeopleCountMetadata> Points;
        }

        /// <summary>
        /// The lines of a count file, the header first.
        /// </summary>
        public PeopleCountingCamera(IEnumerable<string> countLines)
        {
            _records = countLines.Skip(1).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).ToList();
        }

        /// <summary>
        /// One camera item per camera named in the records, with its "Channel" unless that is empty.
        /// </summary>
        public List<Item> Cameras()
        {
            return _records.GroupBy(r => r[0]).Select(g =>
            {
                var camera = new Item { FQID = new FQID { Kind = Kind.Camera }, Name = g.Key };
                if (g.First()[1].Length > 0)
                    camera.Properties["Channel"] = g.First()[1];
                return camera;
            }).ToList();
        }

        public object Start()
        {
            return EnvironmentManager.Instance.RegisterReceiver(DriverCommandReceiver, new MessageIdFilter(MessageId.Control.DriverCommand));
        }

        private object DriverCommandReceiver(Message message, FQID sender, FQID related)
        {
            string response;
            try
            {
                response = Answer((DriverCommandData)message.Data);
            }
            catch (Exception)
            {
                // A malformed request or an unknown token.
                response = null;
            }
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.Control.DriverResponse, new DriverResponseData { Success = response != null, Response = response }));
            return null;
        }

        private string Answer(DriverCommandData command)
        {
            if (command.Command != "POST:onvif/PrivateExt_service")
                return null;
            var start = (Start.Envelope)DeviceMessageXML.DeserializeXml(command.Parameter, typeof(Start.Envelope));
            if (start.Body.SearchPeopleCount != null)
                return StartSearch(start.Body.SearchPeopleCount);
            var next = (Continue.Envelope)DeviceMessageXML.DeserializeXml(command.Parameter, typeof(Continue.Envelope));
            return NextPage(next.Body.GetPeopleCountResult.SearchToken);
        }

        /// <summary>
        /// Sums the matching records per UTC hour ("Day") or per UTC day ("Month") and keeps them
        /// under a new token.
        /// </summary>
        private string StartSearch(Start.SearchPeopleCount request)
        {
            Func<DateTime, DateTime> slotOf;
            if (request.ReportType == DeviceMessageXML.GetPeopleCountSendMsg.ReportTypeDay)
                slotOf = t => t.Date.AddHours(t.Hour);
            else if (request.ReportType == DeviceMessageXML.GetPeopleCountSendMsg.ReportTypeMonth)
                slotOf = t => t.Date;
            else
                return null;
            DateTime start = ParseUtc(request.StartTime), end = ParseUtc(request.EndTime);
            var points = _records
                .Where(r => r[1] == request.channel.ToString(CultureInfo.InvariantCulture) && r[2] == request.RuleType)
                .Select(r => new { Time = ParseUtc(r[3]), In = int.Parse(r[4]), Out = int.Parse(r[5]), Stay = int.Parse(r[6]) })
                .Where(r => start <= r.Time && r.Time < end && r.Stay >= request.MinStayTime)
                .GroupBy(r => slotOf(r.Time))
                .OrderBy(g => g.Key)
                .Select(g => new DeviceMessageXML.PeopleCountMetadata { DateTime = g.Key, InsideSubtotal = (uint)g.Sum(r => r.In), OutsideSubtotal = (uint)g.Sum(r => r.Out) });
            _searches[++_lastToken] = new Search { RuleType = request.RuleType, Points = new Queue<DeviceMessageXML.PeopleCountMetadata>(points) };
            return DeviceMessageXML.SerializeXml(new TokenMsg.Envelope
            {
                Body = new TokenMsg.EnvelopeBody { SearchPeopleCountResponse = new TokenMsg.SearchPeopleCountResponse { SearchToken = _lastToken } }
            });
        }

        /// <summary>
        /// The token's next page: "Searching" while points are left, "End" on the last page.
        /// </summary>
        private string NextPage(int token)
        {
            var search = _searches[token];
            var page = new List<DeviceMessageXML.PeopleCountMetadata>();
            while (page.Count < PageSize && search.Points.Count > 0)
                page.Add(search.Points.Dequeue());
            var isLastPage = search.Points.Count == 0;
            if (isLastPage)
                _searches.Remove(token);
            return DeviceMessageXML.SerializeXml(new PeopleListMsg.Envelope
            {
                Body = new PeopleListMsg.EnvelopeBody
                {
                    GetPeopleCountResultResponse = new PeopleListMsg.GetPeopleCountResultResponse
                    {
                        State = isLastPage ? "End" : "Searching",
                        RuleType = search.RuleType,
                        ResultList = page.ToArray()
                    }
                }
            });
        }

        private static DateTime ParseUtc(string time)
        {
            return DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }
    }
}
