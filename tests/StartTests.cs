using System.Linq;
using DHPeopleCounting;
using DHPeopleCounting.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DHPeopleCounting.Tests
{
    public class StartTests
    {
        [Fact]
        public void DefinitionChainCreatesTheSearchPanel()
        {
            var viewItems = new DHPeopleCountingDefinition().ViewItemPlugins
                .Select(p => p.GenerateViewItemManager().GenerateViewItemUserControl()).ToList();

            var searchPanel = Assert.IsType<DHPeopleCountingViewItemUserControl>(viewItems[0]);
            searchPanel.Init();
            Assert.Equal("Select camera...", searchPanel.Controls.Find("selectCameraButton", true).Single().Text);
            searchPanel.Close();
        }
    }
}
