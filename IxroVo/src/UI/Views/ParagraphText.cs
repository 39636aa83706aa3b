namespace IxroVo.UI.Views
{
    /// <summary>
    /// A label for a paragraph of body text, styled by the <c>paragraph</c> CSS class.
    /// </summary>
    public class ParagraphText : Label
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParagraphText"/> class.
        /// </summary>
        public ParagraphText()
        {
            StyleClass = new List<string> { "paragraph" };
        }
    }
}
