/*
 * Builds the popup's content. The constructor chooses a named style resource and sets the message
 * text according to the style value. It then gives the window its own name scope and registers the
 * window there under the chosen name.
 */
using System.Windows;

namespace briteza
{
    /// <summary>
    /// Interaction logic for MessageBox.xaml
    /// </summary>
    internal partial class MessageBox : MessageBoxBase
    {
        public MessageBox()
        {
            InitializeComponent();
        }

        public MessageBox(string text, BriteZa.MessageBoxStyle style) : this()
        {
            switch (style)
            {
                case BriteZa.MessageBoxStyle.VIEW_SAVED:
                    Name = "ViewSaved";
                    // TryFindResource returns null rather than throwing when the key is missing,
                    // which leaves the window with its default style.
                    Style = (System.Windows.Style)TryFindResource("ViewSavedStyle");
                    Message.Text = text;
                    break;

                case BriteZa.MessageBoxStyle.HOLD_TO_SAVE:
                    Name = "HoldToSave";
                    Style = (System.Windows.Style)TryFindResource("HoldToSaveStyle");
                    Message.Text = text;
                    break;

                default:
                    break;
            }

            // Nameを登録します。
            System.Windows.NameScope.SetNameScope(this, new NameScope());
            RegisterName(Name, this);
        }
    }
}
