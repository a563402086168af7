using System;
using System.Collections.Generic;
using DHPeopleCounting.Client;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace DHPeopleCounting
{
    /// <summary>
    /// The plug-in as the client loads it: its view items and the ids of the messages they
    /// exchange.
    /// </summary>
    public class DHPeopleCountingDefinition : PluginDefinition
    {
        /// <summary>
        /// Search panel to chart view: a PluginIntenalData.PeopleCountData, or no data to clear
        /// the chart.
        /// </summary>
        public static readonly string SearchPeopleCountData = "DHPeopleCounting.SearchPeopleCountData";
        /// <summary>
        /// Search panel to chart view: save the chart as a picture.
        /// </summary>
        public static readonly string ExportChartReceiver = "DHPeopleCounting.ExportChartReceiver";

        public override string Name
        {
            get { return "DHPeopleCounting"; }
        }

        public override List<ViewItemPlugin> ViewItemPlugins { get; } = new List<ViewItemPlugin>
        {
            new DHPeopleCountingViewItemPlugin(() => new DHPeopleCountingViewItemUserControl()),
            new DHPeopleCountingViewItemPlugin(() => new DHPeopleCountingChartViewItemUserControl()),
        };
    }
}

namespace DHPeopleCounting.Client
{
    public class DHPeopleCountingViewItemPlugin : ViewItemPlugin
    {
        private readonly Func<ViewItemUserControl> _createViewItem;

        public DHPeopleCountingViewItemPlugin(Func<ViewItemUserControl> createViewItem)
        {
            _createViewItem = createViewItem;
        }

        public override ViewItemManager GenerateViewItemManager()
        {
            return new DHPeopleCountingViewItemManager(_createViewItem);
        }
    }

    public class DHPeopleCountingViewItemManager : ViewItemManager
    {
        private readonly Func<ViewItemUserControl> _createViewItem;

        public DHPeopleCountingViewItemManager(Func<ViewItemUserControl> createViewItem)
        {
            _createViewItem = createViewItem;
        }

        public override ViewItemUserControl GenerateViewItemUserControl()
        {
            return _createViewItem();
        }
    }
}
