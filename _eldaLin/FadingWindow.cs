using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace _eldaLin
{
    /// <summary>
    /// This window fades its opacity over 250 ms when it appears and disappears. The showing and
    /// hiding flags are kept mutually exclusive.
    /// </summary>
    public class FadingWindow : Window
    {
        public FadingWindow( )
        {
            // The handler is registered with handledEventsToo set to true, so the storyboards are
            // built even if Loaded is marked handled.
            AddHandler( FrameworkElement.LoadedEvent, new RoutedEventHandler( this.FadingWindow_Loaded ), true );
        }

        private void FadingWindow_Loaded( object sender, RoutedEventArgs e )
        {
            // Create a storyboard to apply the fade in effect
            DoubleAnimation anim = new DoubleAnimation( 0.0, 1.0, new Duration( new TimeSpan( TimeSpan.TicksPerMillisecond * 250 ) ) );
            // The animation targets the window by Name. FadeIn and FadeOut also pass this window
            // as the containing object.
            Storyboard.SetTargetName( anim, this.Name );
            Storyboard.SetTargetProperty( anim, new PropertyPath( UIElement.OpacityProperty ) );

            m_fadeIn = new Storyboard();
            m_fadeIn.Children.Add( anim );
            m_fadeIn.Completed += this.FadingWindow_FadeInCompleted;
            // Show is called from the state-change event, so the window only appears once the
            // fade-in clock is actually active.
            m_fadeIn.CurrentStateInvalidated += this.FadingWindow_FadeInStateInvalidated;

            anim = new DoubleAnimation( 1.0, 0.0, new Duration( new TimeSpan( TimeSpan.TicksPerMillisecond * 250 ) ) );
            Storyboard.SetTargetName( anim, this.Name );
            Storyboard.SetTargetProperty( anim, new PropertyPath( UIElement.OpacityProperty ) );

            m_fadeOut = new Storyboard();
            m_fadeOut.Children.Add( anim );
            m_fadeOut.Completed += FadingWindow_FadeOutCompleted;
        }


        // is the window currently fading in?
        public bool IsShowing
        {
            get
            {
                return m_showing;
            }
        }


        // is the window currently fading out?
        public bool IsHiding
        {
            get
            {
                return m_hiding;
            }
        }



        /// <summary>
        /// starts the fade in procedure. The window is not displayed until the current fade out (if any) has finished.
        /// </summary>
        public void FadeIn( )
        {
            try
            {
                if ( hiding ) // if the window is fading out right now, skip to the end
                {
                    // The fade-out is jumped to its end instead of stopped. Because showing is set
                    // next, the FadeOut completion handler sees hiding as false and will not hide
                    // the window.
                    m_fadeOut.SkipToFill( this );
                }
            }
            catch
            {
            }

            showing = true;
            try
            {
                // The result is discarded. This call only runs for its exception, which the catch
                // absorbs, and Begin in the finally block runs either way.
                m_fadeIn.GetCurrentState( this );
            }
            catch
            { }
            finally
            {
                // Passing true makes the storyboard controllable, which SkipToFill needs when
                // called with this window.
                m_fadeIn.Begin( this, HandoffBehavior.Compose, true );  // start the timeline all over again
            }
        }


        private void FadingWindow_FadeInStateInvalidated( object sender, EventArgs e )
        {
            Clock clock = (Clock)sender;
            if ( (clock != null) && (clock.CurrentState == ClockState.Active) )
            {
                Show();
            }
        }

        private void FadingWindow_FadeInCompleted( object sender, EventArgs e )
        {
            showing = false;

            NativeMethods.POINT pos;
            pos = new NativeMethods.POINT();
            // for some reason the window does not get fully redrawn when displayed right away.
            // We have to fake a mouse move here.
            NativeMethods.GetCursorPos( out pos );
            // The cursor moves one pixel and then moves back to its original position.
            NativeMethods.SetCursorPos( pos.x + 1, pos.y + 1 );
            NativeMethods.SetCursorPos( pos.x, pos.y );

            FadeInCompleted( e );
        }



        /// <summary>
        /// is called when the fade in procedure has been completed
        /// </summary>
        protected virtual void FadeInCompleted( EventArgs e )
        {
        }

        /// <summary>
        /// starts the fade out procedure
        /// </summary>
        public void FadeOut( )
        {
            if ( !IsVisible || hiding ) // don't fade out if window is already hiding or if current visibility is false
            {
                return;
            }

            // Passing CaptureMode.None releases any mouse capture before the window fades out.
            Mouse.Capture( this, CaptureMode.None ); // make sure no window has mouse capture anymore
            try
            {
                if ( showing ) // if the window is fading in right now, skip to the end
                {
                    m_fadeIn.SkipToFill( this );
                }
            }
            catch
            {
            }

            hiding = true;
            m_fadeOut.Begin( this, HandoffBehavior.Compose, true );  // start the timeline
        }

        public void StopFadeOut( )
        {
            if ( hiding )
            {
                hiding = false;
                try
                {
                    // Begun as controllable against this window, so it is stopped against it too.
                    m_fadeOut.Stop( this );
                }
                catch
                {

                }
            }
        }

        private bool showing
        {
            get
            {
                return m_showing;
            }
            set
            {
                m_showing = value;
                if ( value ) // showing and hiding cannot both be active at the same time
                {
                    m_hiding = false;
                }
            }
        }

        private bool hiding
        {
            get
            {
                return m_hiding;
            }
            set
            {
                m_hiding = value;
                if ( value ) // showing and hiding cannot both be active at the same time
                {
                    m_showing = false;
                }
            }
        }


        private void FadingWindow_FadeOutCompleted( object sender, EventArgs e )
        {
            // If FadeIn or StopFadeOut cleared hiding while the fade-out was running, this
            // completion does nothing.
            if ( hiding )
            {
                Hide();
                hiding = false;

                FadeOutCompleted( e );
            }
        }

        /// <summary>
        /// is called when the fade out procedure has been completed
        /// </summary>
        protected virtual void FadeOutCompleted( EventArgs e )
        {
        }

        // the storyboard for the window fade in/out procedures
        private Storyboard m_fadeIn;
        private Storyboard m_fadeOut;

        // flags indicating whether the window is currently fading in or out, respectively
        private bool m_hiding;
        private bool m_showing;
    }
}
