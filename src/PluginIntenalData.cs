using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DHPeopleCounting
{
    public static class PluginIntenalData
    {
        /// <summary>
        /// One search's result for the chart view: the residence time (0 for the line rule), the
        /// axis title and the series in legend order.
        /// </summary>
        public class PeopleCountData
        {
            public PeopleCountData(byte residenceTime, string axisXTitle, List<ObservableCollection<KeyValuePair<string, int>>> chartDatas)
            {
                ResidenceTime = residenceTime;
                AxisXTitle = axisXTitle;
                ChartDatas = chartDatas;
            }

            public byte ResidenceTime { get; }
            public string AxisXTitle { get; }
            public List<ObservableCollection<KeyValuePair<string, int>>> ChartDatas { get; }
        }
    }
}
