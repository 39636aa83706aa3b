using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

using IxroVo.UI.Views;

namespace IxroVo.Cms
{
    /// <summary>
    /// A view to show all sub-items, either views or folders, in a nice contained scrollable list.
    /// </summary>
    public class ContainedCard : StackedCard
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContainedCard" /> class.
        /// </summary>
        public ContainedCard()
        {
            BackgroundColor = Colors.White;
        }

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // This runs on every parent change, so the class is added and the card rebuilt each
            // time it is re-parented.
            this.AddCssClass( "card-contained" );

            BuildStackedCard();
        }
    }
}
