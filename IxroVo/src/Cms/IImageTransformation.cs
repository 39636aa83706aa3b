namespace IxroVo.Cms
{
    /// <summary>
    /// A change applied to an image after it has been loaded.
    /// </summary>
    public interface IImageTransformation
    {
        /// <summary>
        /// Gets the space the transformation adds around the image.
        /// </summary>
        /// <param name="density">The screen density.</param>
        /// <returns>The extra space on each side.</returns>
        Rect GetAdditionalSpaceRequired( double density );

        /// <summary>
        /// Called before the image is painted.
        /// </summary>
        /// <param name="args">The painting state.</param>
        void PrePaint( ImageTransformationArgs args );

        /// <summary>
        /// Changes how the image is painted.
        /// </summary>
        /// <param name="args">The painting state.</param>
        void Transform( ImageTransformationArgs args );

        /// <summary>
        /// Called after the image has been painted.
        /// </summary>
        /// <param name="args">The painting state.</param>
        void PostPaint( ImageTransformationArgs args );
    }
}
