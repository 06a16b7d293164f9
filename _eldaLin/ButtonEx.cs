using System;
using System.Windows;
using System.Windows.Controls;

namespace _eldaLin
{
    /// <summary>
    /// An overriden version of the ButtonBase that allow us to set an image placed on the
    /// top left corner of the button when it's pressed
    /// </summary>
    /// <remarks>
    /// This class is quite fluid and is usefull to quickly prototype UI
    /// </remarks>
    public class ButtonEx : Button
    {
        /// <summary>
        /// The static constructor registers the dependency property before any instance exists. It
        /// also points the default style lookup at ButtonEx, so a style keyed to this type is what
        /// gets applied.
        /// </summary>
        static ButtonEx( )
        {
            ///
            /// used to set an image when the button is pressed. 
            ///     { ex.ImagePressed = image_object; }
            /// The image is placed on top (top-left) of what is already there (content)
            /// You can set this property via xaml using:
            ///     &lt;ButtonEx ... ImagePressed="{Binding Path=ImageResource, Converter={StaticResource ImageConv}, FallbackValue="{x:Null}" /&gt;
            ImagePressedProperty = DependencyProperty.RegisterAttached( "ImagePressed", typeof(Image), typeof(ButtonEx), new FrameworkPropertyMetadata( null ) );
            // Without this override, WPF would keep using the Button style for ButtonEx.
            DefaultStyleKeyProperty.OverrideMetadata( typeof( ButtonEx ), new FrameworkPropertyMetadata( typeof( ButtonEx ) ) );
        }

        public ButtonEx( ) : base( )
        { }


        /// <summary>
        /// <see cref="ImagePressed"/>
        /// </summary>
        public static readonly DependencyProperty ImagePressedProperty;
        /// <summary>
        /// Sets the image that should be shown on top of what's already there when the
        /// button is pressed
        /// </summary>
        /// <remarks>
        /// I've seen this architectural design in some stock classes. Maybe it could be problematic when trying to merge things together in code.
        /// A more generic approach would be to have extra available space in the Content property and make ButtonEx template decide what 
        /// to do with it. I decided to go the easy way for now since the ButtonBase is already too specific, so I'll keep it simple for now.
        /// </remarks>
        public Image ImagePressed
        {
            // This is backed by an attached property, so the value can also be set on elements
            // that are not ButtonEx.
            get { return (Image)GetValue( ImagePressedProperty ); }
            set { SetValue( ImagePressedProperty, value ); }
        }
    }
}
