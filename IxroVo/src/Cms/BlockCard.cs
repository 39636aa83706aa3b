using IxroVo.UI;
using IxroVo.UI.Views;

namespace IxroVo.Cms
{
    /// <summary>
    /// A card that is meant to span the entire width of the page.
    /// </summary>
    public class BlockCard : StackedCard
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BlockCard"/> class.
        /// </summary>
        public BlockCard()
        {
            // Square corners for a full-width card, while images keep rounded corners.
            CornerRadius = 0;
            ImageCornerRadius = 12;
        }

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // This runs on every parent change, adding the class and rebuilding the card each
            // time.
            this.AddCssClass( "card-block" );

            BuildStackedCard();
        }
    }
}
