using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace DHPeopleCounting
{
    /// <summary>
    /// The SOAP 1.2 messages of the device's private people-counting service: a start request
    /// answered by a search token, then result requests with that token answered page by page.
    /// </summary>
    public static class DeviceMessageXML
    {
        public const string SoapNamespace = "http://www.w3.org/2003/05/soap-envelope";
        public const string ServiceNamespace = "urn:PrivateExt_service";

        public class SoapEnvelope<TBody>
        {
            [XmlElement(Namespace = SoapNamespace)]
            public TBody Body { get; set; }
        }

        public static class GetPeopleCountSendMsg
        {
            // The rule types as the search panel lists them.
            public static readonly string RuleTypeRegional = "Regional Count";
            public static readonly string RuleTypeLine = "Line Count";
            // The report types as the device takes them: one point per hour or per day.
            public static readonly string ReportTypeDay = "Day";
            public static readonly string ReportTypeMonth = "Month";

            public static class GetPeopleCountStart
            {
                [XmlRoot(Namespace = SoapNamespace)]
                public class Envelope : SoapEnvelope<EnvelopeBody> { }

                public class EnvelopeBody
                {
                    [XmlElement(Namespace = ServiceNamespace)]
                    public SearchPeopleCount SearchPeopleCount { get; set; }
                }

                public class SearchPeopleCount
                {
                    public string StartTime { get; set; }
                    public string EndTime { get; set; }
                    public string RuleType { get; set; }
                    public string ReportType { get; set; }
                    public byte channel { get; set; }
                    /// <summary>
                    /// Seconds: only people who stayed at least this long are counted.
                    /// </summary>
                    public byte MinStayTime { get; set; }
                }
            }

            public static class GetPeopleCountContinue
            {
                [XmlRoot(Namespace = SoapNamespace)]
                public class Envelope : SoapEnvelope<EnvelopeBody> { }

                public class EnvelopeBody
                {
                    [XmlElement(Namespace = ServiceNamespace)]
                    public GetPeopleCountResult GetPeopleCountResult { get; set; }
                }

                public class GetPeopleCountResult
                {
                    public int SearchToken { get; set; }
                }
            }
        }

        public static class GetPeopleCountRecvMsg
        {
            public static class RecvTokenMsg
            {
                [XmlRoot(Namespace = SoapNamespace)]
                public class Envelope : SoapEnvelope<EnvelopeBody> { }

                public class EnvelopeBody
                {
                    [XmlElement(Namespace = ServiceNamespace)]
                    public SearchPeopleCountResponse SearchPeopleCountResponse { get; set; }
                }

                public class SearchPeopleCountResponse
                {
                    public int SearchToken { get; set; }
                }
            }

            public static class RecvPeopleListMsg
            {
                [XmlRoot(Namespace = SoapNamespace)]
                public class Envelope : SoapEnvelope<EnvelopeBody> { }

                public class EnvelopeBody
                {
                    [XmlElement(Namespace = ServiceNamespace)]
                    public GetPeopleCountResultResponse GetPeopleCountResultResponse { get; set; }
                }

                public class GetPeopleCountResultResponse
                {
                    /// <summary>
                    /// "Searching" while more pages follow, "End" on the last page.
                    /// </summary>
                    public string State { get; set; }
                    public string RuleType { get; set; }
                    public PeopleCountMetadata[] ResultList { get; set; }
                }
            }
        }

        /// <summary>
        /// One point of a result page: the people counted in one hour or one day.
        /// </summary>
        public class PeopleCountMetadata
        {
            // The rule types as the device names them.
            public static readonly string RuleTypeRegional = "Region";
            public static readonly string RuleTypeLine = "Line";

            public DateTime DateTime { get; set; }
            public uint InsideSubtotal { get; set; }
            public uint OutsideSubtotal { get; set; }
        }

        public static string SerializeXml(object message)
        {
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                new XmlSerializer(message.GetType()).Serialize(writer, message);
                return writer.ToString();
            }
        }

        public static object DeserializeXml(string xml, Type messageType)
        {
            using (var reader = new StringReader(xml))
            {
                return new XmlSerializer(messageType).Deserialize(reader);
            }
        }

        /// <summary>
        /// The device's time format, for a time already in UTC.
        /// </summary>
        public static string GetDateTimeString(DateTime utcDateTime)
        {
            return utcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }
    }
}
