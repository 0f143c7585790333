using System;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Helpers;
using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.PrimitivesMVVM
{
    /// <summary>
    /// Provides a basic ICommand implementation.  It is strongly-typed with the assumption
    /// that the command being processed is for a song with an xml response, and in manner very particular to the XSTA
    /// service, more specifically parameter processing.
    /// </summary>
    public class XSTARelayCommand : ICommand
    {
        private readonly Action<XElement> _execute;
        private readonly Predicate<Object> _canExecute;

        /// <summary>
        /// Initializes a new instance of the <see cref="XSTARelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public XSTARelayCommand(Action<Object> execute) : this(execute, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="XSTARelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The status logic.</param>
        /// <exception cref="System.ArgumentNullException">If the execute argument is null.</exception>
        public XSTARelayCommand(Action<XElement> execute, Predicate<Object> canExecute = null)
        {
            if (execute == null) { throw new ArgumentNullException("execute"); }
            _execute = execute; _canExecute = canExecute;
        }

        /// <summary>
        /// Determines the command can run.
        /// </summary>
        /// <param name="parameter">Parameter passed to the status logic</param>
        /// <returns><c>true</c> if this command can be executed; otherwise, <c>false</c>.</returns>
        public bool CanExecute(object parameter) { return _canExecute == null || _canExecute.Invoke(parameter); }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">The parameter for the command containing the xml response with result and error message.</param>
        public void Execute(object parameter)
        {
            var xmlResponse = (XElement)parameter;
            if (xmlResponse != null)
            {
                var cpName = XmlServiceHelper.GetElementValue(xmlResponse, "cpname");

                // If we get a positive result execute the supplied command
                if (XmlServiceHelper.GetElementAttrValue(xmlResponse, "response", "result") == "ok")
                {
                    _execute.STASyncInvoke(parameter);
                }

                // Milk Music responses are passed on regardless of the result
                else if (cpName == "Milk Music")
                {
                    _execute.STASyncInvoke(parameter);
                }

                // Otherwise, send null and show the error message
                else
                {
                    _execute.STASyncInvoke(null);
                    var errorMessage = XmlServiceHelper.GetElementValue(xmlResponse, "errmessage");
                    var response = XmlServiceHelper.GetElementValue(xmlResponse, "method");
                    var serviceName = XmlServiceHelper.GetElementValue(xmlResponse, "cpname");
                    if (string.IsNullOrWhiteSpace(errorMessage) && serviceName.Equals("MelOn") && response.Equals("SignInStatus"))
                    {
                        errorMessage = Common.Pandora_InvalidLogin;
                    }
                    // If it was a Tidal login response and we don't get an alert message specifically, create a vague one
                    else if (string.IsNullOrWhiteSpace(errorMessage) && serviceName.Equals("Tidal HiFi") && response.Equals("SignInStatus"))
                    {
                        errorMessage = Common.LoginPopUp_Error_InvalidSignIn;
                    }
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PopUpFactory.TransparentWindowOverlay(EPopUpActions.None, null, null);
                        PopUpFactory.CreateMessagePopUp(new PopUpModel(Common.Base_NOTICE, errorMessage), EPopUpActions.Ok);
                        PopUpFactory.TransparentWindowClose();
                    }));
                }
            }
        }
    }
}
