using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Microsoft.Maui.Controls;

using IxroVo.Cms;

namespace IxroVo.UI.Views;

/// <summary>
/// Label w/ ability to have inline StyledViews that display properly
/// </summary>
public class SpanLabel : Label
{
    /// <summary>
    /// Holds each span's own values from the last full pass, so label styling can be removed again
    /// and the span's own values come back.
    /// </summary>
    private Dictionary<Span, ILabelTrackingSpan.SpanValues> _oldSpanValues;
    /// <summary>
    /// Guards against the span writes below re-entering this update through property change events.
    /// </summary>
    private bool _isUpdating;

    /// <summary>
    /// An overridden method from <see cref="VisualElement"/>.
    /// </summary>
    protected override void OnParentSet()
    {
        base.OnParentSet();

        if ( Parent != null )
        {
            UpdateSpanFormatting( true );
        }
    }

    /// <summary>
    /// An overridden method from <see cref="BindableObject"/>.
    /// </summary>
    protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
    {
        base.OnPropertyChanged( propertyName );
        if ( Parent != null && !_isUpdating )
        {
            // New formatted text means new spans, so their own values are captured again.
            if ( propertyName == nameof( FormattedText ) )
            {
                UpdateSpanFormatting( true );
            }
            else if ( propertyName == nameof( TextColor )
                || propertyName == nameof( BackgroundColor )
                || propertyName == nameof( FontFamily )
                || propertyName == nameof( FontSize )
                || propertyName == nameof( CharacterSpacing )
                || propertyName == nameof( LineHeight )
                )
            {
                // A styling change reapplies to the existing spans, using the values saved
                // earlier.
                UpdateSpanFormatting( false );
            }
        }
    }

    private void UpdateSpanFormatting( bool saveOldValues )
    {
        if ( FormattedText == null )
        {
            return;
        }

        _isUpdating = true;

        if ( saveOldValues )
        {
            _oldSpanValues = new Dictionary<Span, ILabelTrackingSpan.SpanValues>();
        }

        foreach ( var span in FormattedText.Spans )
        {
            if ( saveOldValues )
            {
                _oldSpanValues.Add( span, new ILabelTrackingSpan.SpanValues( span ) );
            }

            // If a span was added without a FormattedText change, it has no saved entry yet, so
            // its current values are saved now.
            if ( !_oldSpanValues.TryGetValue( span, out var oldValues ) )
            {
                oldValues = new ILabelTrackingSpan.SpanValues( span );
                _oldSpanValues.Add( span, oldValues );
            }

            // If the new style is a label tracking span, it can handle its own values independent of the Label its in
            if ( span is ILabelTrackingSpan labelTrackingSpan )
            {
                // Spans that track the label decide for themselves how to take the label's values.
                labelTrackingSpan.ApplyPropertiesFromLabel( this, oldValues );
            }
            else
            {
                UpdateSpanFormatting( this, span, oldValues );
            }
        }

        _isUpdating = false;
    }

    /// <summary>
    /// Updates the span formatting based on label's styling and the old values.
    /// </summary>
    /// <param name="label">The label to source the styling from.</param>
    /// <param name="span">The span to be updated in Place.</param>
    /// <param name="oldValues">The old span values.</param>
    public static void UpdateSpanFormatting( Label label, Span span, ILabelTrackingSpan.SpanValues oldValues )
    {
        if ( label.BackgroundColor != null )
        {
            span.BackgroundColor = label.BackgroundColor;
        }
        else if ( span.BackgroundColor != oldValues.BackgroundColor )
        {
            span.BackgroundColor = oldValues.BackgroundColor;
        }

        if ( label.TextColor != null )
        {
            span.TextColor = label.TextColor;
        }
        else if ( span.TextColor != oldValues.TextColor )
        {
            span.TextColor = oldValues.TextColor;
        }

        if ( label.FontFamily.IsNotNullOrWhiteSpace() )
        {
            span.FontFamily = label.FontFamily;
        }
        else if ( span.FontFamily != oldValues.FontFamily )
        {
            span.FontFamily = oldValues.FontFamily;
        }

        if ( label.IsSet( Label.FontSizeProperty ) && label.FontSize != -1 )
        {
            span.FontSize = label.FontSize;
        }
        else if ( span.FontSize != oldValues.FontSize )
        {
            span.FontSize = oldValues.FontSize;
        }

        if ( label.CharacterSpacing != 0 )
        {
            span.CharacterSpacing = label.CharacterSpacing;
        }
        else if ( span.CharacterSpacing != oldValues.CharacterSpacing )
        {
            span.CharacterSpacing = oldValues.CharacterSpacing;
        }

        if ( label.LineHeight != -1 )
        {
            span.LineHeight = label.LineHeight;
        }
        else if ( span.LineHeight != oldValues.LineHeight )
        {
            span.LineHeight = oldValues.LineHeight;
        }
    }
}
