/*
 * Code-behind for a sign-in control that reads the password straight from its password box and
 * hands it to the bound view model's sign-in command, on button click or on Enter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZensaRix.App;

namespace ZensaRix.CommonViews;

/// <summary>
/// Interaction logic for LoginView.xaml
/// </summary>
public partial class LoginView : UserControl {

    public LoginView() {
        InitializeComponent();
    }

    private void signInButton_Click(object sender, RoutedEventArgs e) {
        this.SignIn();
    }

    private void passwordBox_KeyDown(object sender, KeyEventArgs e) {
        if (e.Key == Key.Enter) {
            this.SignIn();
        }
    }

    private void SignIn() {
        if (base.DataContext is LoginViewModel loginViewModel && loginViewModel.SigninCommand.CanExecute(this.passwordBox.Password)) {
            loginViewModel.SigninCommand.Execute(this.passwordBox.Password);
        }
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e) {
        if (base.DataContext is LoginViewModel loginViewModel && loginViewModel.RememberMe ) {
            // When RememberMe is set, the stored password is copied into the box on load, so the
            // user can sign in without typing it.
            this.passwordBox.Password = loginViewModel.Password;
        }
    }
}
