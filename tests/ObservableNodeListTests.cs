/*
 * Checks that ObservableNodeList.ToString joins the ShortTitle of each selected OutputOption with
 * commas, in list order.
 */
using LorviNix.Models;
using Xunit;

namespace LorviNix.Tests
{
    public class ObservableNodeListTests
    {
        [Theory]
        [InlineData("A,B", "A", true, "B", true)]
        [InlineData("B", "A", false, "B", true)]
        [InlineData("", "A", false, "B", false)]
        [InlineData("A,B,", "A", true, "B,", true)]
        public void JoinsTheSelectedShortTitles(string expected, string first, bool firstSelected, string second, bool secondSelected)
        {
            // Unselected items are skipped, and none selected gives an empty string. A title that
            // contains a comma, such as "B,", is copied as it stands.
            var list = new ObservableNodeList
            {
                new OutputOption { ShortTitle = first, IsSelected = firstSelected },
                new OutputOption { ShortTitle = second, IsSelected = secondSelected }
            };

            Assert.Equal(expected, list.ToString());
        }
    }
}
