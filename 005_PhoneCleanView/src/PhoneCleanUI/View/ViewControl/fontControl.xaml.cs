/*
 * Pulses the opacity of lbltext back and forth between 0 and 1, one 0.6-second fade at a time.
 * StartAnimations begins the cycle, and each storyboard's Completed handler flips the target and
 * starts the next fade. Setting IsAnimations to false stops the loop when the current fade ends,
 * because the next call does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PhoneCleanUI.View.ViewControl
{
    /// <summary>
    /// Interaction logic for fontControl.xaml
    /// </summary>
    public partial class fontControl : UserControl
    {
        /// <summary>
        /// Target opacity of the next fade, 0 or 1. It starts at 0, so the first fade goes out.
        /// </summary>
        private int Ovalues = 0;
        public bool IsAnimations = true;
        public fontControl()
        {
            InitializeComponent();          
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void StartAnimations() {
            FontAnimations(Ovalues);
        }

        /// <summary>
        /// The parameter shadows the field of the same name; the fade aims at the value passed in.
        /// </summary>
        private void FontAnimations(int Ovalues) {          
            if (IsAnimations && Application.Current!=null)
            {
                // Dispatcher.Invoke runs the storyboard setup on the UI thread and waits for it,
                // so callers on other threads can start the fade.
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    // The name is registered only so SetTargetName can resolve it when Begin runs,
                    // and is removed right after.
                    lbltext.RegisterName("text", this.lbltext);
                    Storyboard storyboard1 = new Storyboard();
                    DoubleAnimation doublein = new DoubleAnimation(lbltext.Opacity, Ovalues, new Duration(TimeSpan.FromSeconds(0.6)));
                    Storyboard.SetTargetName(doublein, "text");
                    Storyboard.SetTargetProperty(doublein, new PropertyPath(UIElement.OpacityProperty));
                    storyboard1.Children.Add(doublein);
                    storyboard1.Completed += new EventHandler(FontAnimation_Completed);
                    storyboard1.Begin(this.lbltext, true);
                    lbltext.UnregisterName("text");
                }));
            }
        }
        private void FontAnimation_Completed(object sender, EventArgs e)
        {
            // Example: after a fade to 0 completes, the target becomes 1 and the next fade brings
            // the text back.
            if (Ovalues == 0) {
                Ovalues = 1;
            } else {
                Ovalues = 0;
            }
            FontAnimations(Ovalues);
        }
    }
}
