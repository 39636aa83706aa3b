using Android.Views;

using Microsoft.Maui;
using Microsoft.Maui.Platform;

using AView = Android.Views.View;

namespace IxroVo.Droid;

/// <summary>
/// Extension methods for the View class.
/// </summary>
public static class ViewExtensions
{
    /// <summary>
    /// Posts an action while still allowing an awaited response from the action.
    /// </summary>
    /// <param name="view">The view the action will run within.</param>
    /// <param name="action">The action to be run.</param>
    /// <returns>A <see cref="Task"/> that represents when the post has completed.</returns>
    public static Task PostAsync( this View view, Action action )
    {
        // Checked before posting, because otherwise the failure would only surface when Post is
        // called.
        if ( view == null )
        {
            throw new ArgumentNullException( nameof( view ) );
        }

        var tcs = new TaskCompletionSource<bool>();

        // Exceptions from the action are caught on the UI thread and passed to the awaiting task,
        // so they do not crash the looper.
        view.Post( () =>
        {
            try
            {
                action();

                tcs.TrySetResult( true );
            }
            catch ( Exception ex )
            {
                tcs.TrySetException( ex );
            }
        } );

        return tcs.Task;
    }

    /// <summary>
    /// Finds the parent of the specified type.
    /// </summary>
    /// <typeparam name="T">The type of parent to find.</typeparam>
    /// <param name="view">The view whose parent tree will be searched.</param>
    /// <returns>The first parent found with the matching type or <c>null</c>.</returns>
    internal static T FindParentOfType<T>( this View view )
    {
        // Starts at the direct parent, so the view itself is never returned, even when it matches
        // T.
        for ( var parent = view.Parent; parent != null; parent = parent.Parent )
        {
            if ( parent is T result )
            {
                return result;
            }
        }

        return default( T );
    }

    /// <summary>
    /// <para>
    /// MAUI currently allows Android to <c>Measure</c> with <c>AtMost</c> dimensions for <c>TextView</c> controls,
    /// but always performs the <c>Layout</c> command with <c>Exactly</c> dimensions.
    /// </para>
    /// <para>
    /// The result is that the <c>TextView</c> layout when using auto sizing such as when setting
    /// the <c>FontAutoScaleEnabled</c> property to <c>true</c> are reported with too small dimensions.
    /// </para>
    /// <para>
    /// This method calls <c>Measure</c> the with the <c>Exactly</c> dimensions used during <c>Layout</c>
    /// and allows the <c>TextView</c> to auto size itself to those dimensions.
    /// </para>
    /// <para>
    /// The special handling can be removed once the following PR is merged and released.
    /// https://github.com/dotnet/maui/pull/15326
    /// </para>
    /// </summary>
    /// <param name="handler">The <see cref="IViewHandler"/> whose platform view will be prepared for <c>ArrangeNative</c>.</param>
    internal static void PrepareForTextViewArrange( this IViewHandler handler, Microsoft.Maui.Graphics.Rect frame )
    {
        // Negative sizes mean there is no usable layout frame, so nothing is measured.
        if ( frame.Width < 0 || frame.Height < 0 )
        {
            return;
        }

        if ( handler.PlatformView is not AView platformView )
        {
            return;
        }

        var virtualView = handler.VirtualView;

        if ( virtualView == null )
        {
            return;
        }

        if ( virtualView.NeedsExactMeasure() )
        {
            // Measured at the exact frame size right before arrange, so an auto-sizing TextView
            // picks its size for the space it will actually get.
            platformView.Measure( MakeMeasureSpecExact( platformView, frame.Width ), MakeMeasureSpecExact( platformView, frame.Height ) );
        }
    }

    /// <summary>
    /// Determines if the view scaling length properties is unspecified.
    /// </summary>
    /// <param name="virtualView">The view to examine.</param>
    /// <returns><c>true</c> if the view scaling is unspecified; otherwise, <c>false</c>.</returns>
    internal static bool NeedsExactMeasure( this Microsoft.Maui.IView virtualView )
    {
        // When neither axis fills, the view keeps its measured size and needs no exact pass.
        if ( virtualView.VerticalLayoutAlignment != Microsoft.Maui.Primitives.LayoutAlignment.Fill &&
             virtualView.HorizontalLayoutAlignment != Microsoft.Maui.Primitives.LayoutAlignment.Fill )
        {
            return false; // the component won't grow to fit
        }

        // Negative Width or Height means unset; only when both are set does the view skip the
        // exact pass.
        if ( virtualView.Width >= 0 && virtualView.Height >= 0 )
        {
            return false; // Has explicit length
        }

        return true;
    }

    /// <summary>
    /// Makes the measurement specification require an exact measure for the size.
    /// </summary>
    /// <param name="view">The view being acted upon.</param>
    /// <param name="size">The size.</param>
    /// <returns>The resulting specification.</returns>
    internal static int MakeMeasureSpecExact( this View view, double size )
    {
        // A null Context makes the cast throw, because the nullable result cannot become an int.
        var pxWidth = ( int ) ( view.Context?.ToPixels( size ) );

        return Microsoft.Maui.Platform.MeasureSpecExtensions.MakeMeasureSpec( MeasureSpecMode.Exactly, pxWidth );
    }
}
