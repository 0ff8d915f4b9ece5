/*
 * Lets the user edit the database connection settings held by a ServerUpdater, and accepts them
 * only once the login proves full server access. The constructor has the updater rebuild its
 * SqlConnectionStringBuilder from the registry and binds the window to that builder. The password
 * is copied by hand both ways because a PasswordBox has no bindable password. On OK, the focused
 * field's pending edit is pushed and ValidateFullDbAccess decides: success sets DialogResult,
 * which closes the window, and failure shows one of two messages.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ZendeRex
{
    /// <summary>
    /// Interaction logic for EnterValidDbRoot.xaml
    /// </summary>
    public partial class EnterValidDbRoot : Window
    {
        private readonly ServerUpdater m_serverUpdater;

        public EnterValidDbRoot(ServerUpdater serverUpdater)
        {
            m_serverUpdater = serverUpdater;
            InitializeComponent();
            // InitDbStringBuilder creates a new builder object, so the DataContext has to be set
            // after this call; setting it earlier would bind the window to the replaced instance.
            m_serverUpdater.InitDbStringBuilder();
            this.DataContext = m_serverUpdater.DbStringBuilder;
            tb_pass.Password = m_serverUpdater.DbStringBuilder.Password;
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            // A field whose binding writes back on focus loss may still hold unsent text, for
            // example when OK is triggered without focus leaving the field; pushing it first makes
            // the check use what was typed.
            Unfocus(this);
            m_serverUpdater.DbStringBuilder.Password = tb_pass.Password;
            bool connectionOK;
            if (!m_serverUpdater.ValidateFullDbAccess(out connectionOK))
            {
                // connectionOK tells a failed connection or login apart from a login that
                // connected but lacks sysadmin rights.
                if (connectionOK)
                {
                    MessageBox.Show("Es konnte kein Vollzugriff auf die Datenbank erlangt werden." + Environment.NewLine +
                        "Bitte überprüfen Sie Ihre Angaben.", MainWindow.MsgTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show("Es konnte keine Verbindung zur Datanbank aufgebaut werden." + Environment.NewLine +
                        "Bitte überprüfen Sie Ihre Angaben.", MainWindow.MsgTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Update modified single-bound Textbox/Combobox changes
        /// </summary>
        public static void Unfocus(UIElement root)
        {
            // Only the element holding keyboard focus can have an edit not yet written to its
            // source, so the other controls are not touched.
            if (Keyboard.FocusedElement is FrameworkElement)
            {
                if (Keyboard.FocusedElement is TextBox)
                {
                    TextBox tb = Keyboard.FocusedElement as TextBox;
                    if (tb.IsEnabled && !tb.IsReadOnly)
                    {
                        BindingExpression expression = tb.GetBindingExpression(TextBox.TextProperty);
                        if (expression != null)
                        {
                            expression.UpdateSource();
                        }
                    }
                }
                else if (Keyboard.FocusedElement is ComboBox)
                {
                    ComboBox cb = Keyboard.FocusedElement as ComboBox;
                    // Only an editable combo box carries typed text in its Text property;
                    // disabled, read-only or non-editable ones are skipped.
                    if (cb.IsEnabled && !cb.IsReadOnly && cb.IsEditable)
                    {
                        BindingExpression expression = cb.GetBindingExpression(ComboBox.TextProperty);
                        if (expression != null)
                        {
                            expression.UpdateSource();
                        }
                    }
                }
            }
        }


    }
}
