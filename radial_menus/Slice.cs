/*
 * Declares attached properties that mark buttons as radial-menu slices: the virtual button a slice
 * stands for, and whether it is active, pressed or an opacity switch. The class is abstract and
 * has only static members, so elements hold the values and reach them through the Get and Set
 * accessors. A change to IsPressed runs IsPressedChanged, which raises a bubbling IsPressedChanged
 * routed event on the button. Ancestors subscribe to that event through
 * AddIsPressedChangedHandler.
 */
using System;
using System.Windows;

namespace radial_menus
{
    public abstract class Slice : DependencyObject
    {
        /// <summary>
        /// AffectsRender redraws the element whenever the flag changes, so visuals that depend on
        /// it update.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.RegisterAttached("IsActive",
                typeof(bool),
                typeof(Slice),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        [AttachedPropertyBrowsableForType(typeof(System.Windows.Controls.Button))]
        public static void SetIsActive(UIElement element, Boolean value)
        {
            // SetCurrentValue changes the effective value without replacing a binding or style
            // setter already supplying it.
            element.SetCurrentValue(IsActiveProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(System.Windows.Controls.Button))]
        public static Boolean GetIsActive(UIElement element)
        {
            return (Boolean)element.GetValue(IsActiveProperty);
        }

        /// <summary>
        /// Defaults to INVALID, so an unassigned button stands for no slice; Radial4Menu reads this
        /// value to pick each slice's menu data and hit-test result.
        /// </summary>
        public static readonly DependencyProperty VirtualButtonProperty =
            DependencyProperty.RegisterAttached("VirtualButton",
                typeof(VBUTTON),
                typeof(Slice),
                new PropertyMetadata(VBUTTON.INVALID));

        [AttachedPropertyBrowsableForType(typeof(System.Windows.Controls.Button))]
        public static void SetVirtualButton(UIElement element, VBUTTON value)
        {
            // Unlike IsActive and IsPressed, this sets a local value, which takes precedence over
            // bindings and styles.
            element.SetValue(VirtualButtonProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(System.Windows.Controls.Button))]
        public static VBUTTON GetVirtualButton(UIElement element)
        {
            return (VBUTTON)element.GetValue(VirtualButtonProperty);
        }

        public static readonly DependencyProperty IsOpacitySwitchProperty =
            DependencyProperty.RegisterAttached("IsOpacitySwitch", typeof(bool),
            typeof(Slice), new PropertyMetadata(false));

        [AttachedPropertyBrowsableForType(typeof(System.Windows.Controls.Button))]
        public static void SetIsOpacitySwitch(UIElement element, Boolean value)
        {
            element.SetValue(IsOpacitySwitchProperty, value);
        }
        [AttachedPropertyBrowsableForType(typeof(System.Windows.Controls.Button))]
        public static bool GetIsOpacitySwitch(UIElement element)
        {
            return (bool)element.GetValue(IsOpacitySwitchProperty);
        }

        /// <summary>
        /// The change callback turns each value change into an IsPressedChanged routed event.
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty =
            DependencyProperty.RegisterAttached("IsPressed", typeof(Boolean),
                typeof(Slice), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, IsPressedChanged));


        [AttachedPropertyBrowsableForType(typeof(System.Windows.Controls.Button))]
        public static void SetIsPressed(UIElement element, Boolean value)
        {
            element.SetCurrentValue(IsPressedProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(System.Windows.Controls.Button))]
        public static Boolean GetIsPressed(UIElement element)
        {
            return (Boolean)element.GetValue(IsPressedProperty);
        }
        private static void IsPressedChanged(DependencyObject d,
       DependencyPropertyChangedEventArgs e)
        {
            // The property is expected only on Buttons; the cast requires it.
            var ctrl = (System.Windows.Controls.Button)d;
            if (ctrl != null)
            {
                // Give chance to handlers to deal with this event
                var eventArgs = new RoutedPropertyChangedEventArgs<bool>((bool)e.OldValue, (bool)e.NewValue, IsPressedChangedEvent);

                // The event carries the old and new values and bubbles from the button up through
                // its ancestors.
                ctrl.RaiseEvent(eventArgs);
            }
        }

        /// <summary>
        /// Static initialisation registers this event before any property change can reach the
        /// callback that raises it.
        /// </summary>
        private static readonly RoutedEvent IsPressedChangedEvent =
            EventManager.RegisterRoutedEvent("IsPressedChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<bool>), typeof(Slice));


        /// <summary>
        /// Only UIElements can take the handler; other objects are ignored without error, and
        /// RemoveIsPressedChangedHandler does the same.
        /// </summary>
        public static void AddIsPressedChangedHandler(DependencyObject d,
    RoutedPropertyChangedEventHandler<bool> handler)
        {
            if (d is UIElement)
            {
                ((UIElement)d).AddHandler(IsPressedChangedEvent, handler);
            }
        }

        public static void RemoveIsPressedChangedHandler(DependencyObject d,
            RoutedPropertyChangedEventHandler<bool> handler)
        {
            if (d is UIElement)
            {
                ((UIElement)d).RemoveHandler(IsPressedChangedEvent, handler);
            }
        }
    }
}
