/*
 * When attached, sets up binding-context inheritance on an element and on every existing
 * descendant. It then handles DescendantAdded so elements added later get the same setup.
 */
using Microsoft.Maui.Controls;
using IxroVo.ExtensionMethods;

namespace IxroVo.Services
{
    public class BindingContextPropagationBehavior : Behavior<Element>
    {
        protected override void OnAttachedTo(Element bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.SetupBindingContextInheritance();

            foreach (var child in bindable.GetDescendants<Element>())
            {
                child.SetupBindingContextInheritance();
            }

            bindable.DescendantAdded += Bindable_DescendantAdded;
        }

        protected override void OnDetachingFrom(Element bindable)
        {
            base.OnDetachingFrom(bindable);
            // Detaching only stops setup for new descendants; elements already set up are left as
            // they are.
            bindable.DescendantAdded -= Bindable_DescendantAdded;
        }

        private void Bindable_DescendantAdded(object sender, ElementEventArgs e)
        {
            e.Element.SetupBindingContextInheritance();
        }
    }
}
