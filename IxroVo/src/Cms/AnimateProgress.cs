using System;
using System.Reflection;
using AlohaKit.Animations;
using AlohaKit.Animations.Helpers;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace IxroVo.Cms
{
    /// <summary>
    ///  Abstract class that handles the animation of changing property
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class AnimateProgress<T> : Behavior<VisualElement>
    {
        #region Bindable Properties

        /// <summary>
        /// Nullable so that a null Progress skips updating the target. Every change reapplies the
        /// value through Update.
        /// </summary>
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double?), typeof(AnimateProgress<T>), 0.0, BindingMode.OneWay,
                propertyChanged: OnProgressChanged);

        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double), typeof(AnimateProgress<T>), 0.0d);

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double), typeof(AnimateProgress<T>), 100.0d);

        public static readonly BindableProperty EasingProperty =
            BindableProperty.Create(nameof(Easing), typeof(EasingType), typeof(AnimateProgress<T>), EasingType.Linear);

        public static readonly BindableProperty PropertyProperty =
            BindableProperty.Create(nameof(Property), typeof(string), typeof(AnimateProgress<T>), string.Empty);

        #endregion

        /// <summary>
        ///  Gets or sets initial property value
        /// </summary>
        public T From { get; set; }

        /// <summary>
        /// Gets or sets final property value
        /// </summary>
        public T To { get; set; }

        /// <summary>
        /// Gets or sets animation progress position in percentage
        /// </summary>
        public double? Progress
        {
            get { return (double?)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        /// <summary>
        /// Gets or sets ProgressProperty minimum value
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Gets or sets ProgressProperty maximum value
        /// </summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Gets or sets easing of Transform transition.
        /// </summary>
        public EasingType Easing
        {
            get { return (EasingType)GetValue(EasingProperty); }
            set { SetValue(EasingProperty, value); }
        }

        /// <summary>
        ///  Gets target behavior element
        /// </summary>
        protected VisualElement Target { get; private set; }

        /// <summary>
        ///  Gets or sets target view propety name
        /// </summary>
        public string Property
        {
            get { return (string)GetValue(PropertyProperty); }
            set { SetValue(PropertyProperty, value); }
        }
        /// <summary>
        /// Resolved once, from the first Target and Property name seen. A later change to Property
        /// or to the target is not picked up while this cache holds a value.
        /// </summary>
        private PropertyInfo _propertyInfo;

        /// <summary>
        ///  Gets property information of target view
        /// </summary>
        protected PropertyInfo PropertyInfo
        {
            get
            {
                if (_propertyInfo == null && Target != null)
                {
                    // Only public instance properties are found. A wrong name leaves this null,
                    // and Update then does nothing.
                    _propertyInfo = Target.GetType().GetProperty(Property, BindingFlags.Instance | BindingFlags.Public);
                }

                return _propertyInfo;
            }
        }

        /// <summary>
        ///  Calculates the property value based on a progress range between From and To
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        protected abstract T GetAnimationValue(double progress);

        /// <summary>
        ///  Event raised then behavior is attached to a VisualElement
        /// </summary>
        /// <param name="bindable"></param>
        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);

            Target = bindable;

            // Applies the current Progress as soon as the behavior is attached, rather than
            // waiting for the next change.
            Update();
        }

        /// <summary>
        ///  Event raised then behavior is detached from a VisualElement
        /// </summary>
        /// <param name="bindable"></param>
        protected override void OnDetachingFrom(VisualElement bindable)
        {
            base.OnDetachingFrom(bindable);

            // With Target cleared, later Progress changes are ignored until the behavior is
            // attached again.
            Target = null;
        }

        /// <summary>
        ///  Update Progress animation if possible
        /// </summary>
        protected void Update()
        {
            // Nothing is written unless there is a target, a Progress value and a resolvable
            // property.
            if (Target is not null)
            {
                if (Progress.HasValue && PropertyInfo is not null)
                {
                    OnUpdate();
                }
            }
        }

        /// <summary>
        /// Updates the progress ranges of the animation
        /// </summary>
        protected virtual void OnUpdate()
        {
            // Clamps Progress to the Minimum..Maximum range. For example, with 0..100 a Progress
            // of 150 becomes 100.
            double value = Math.Min(Math.Max(Progress.Value, Minimum), Maximum);

            // Normalizes to 0..1, so 25 in 0..100 gives 0.25. Minimum must be less than Maximum
            // for this to be meaningful.
            value = (value - Minimum) / (Maximum - Minimum);

            // Writes the value through reflection, so the property type must accept T.
            PropertyInfo.SetValue(Target, GetAnimationValue(value));
        }


        protected static void OnProgressChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AnimateProgress<T> animateTransform = (AnimateProgress<T>)bindable;
            animateTransform.Update();
        }
    }
}
