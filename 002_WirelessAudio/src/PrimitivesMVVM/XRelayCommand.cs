using System;
using System.Windows.Input;
using System.Xml.Linq;
using WirelessAudio.Helpers;
using WirelessAudio.Models.Enums;
using WirelessAudio.Resources;
using WirelessAudio.Services._Helpers;

namespace WirelessAudio.PrimitivesMVVM
{
    /// <summary>
    /// Provides a basic ICommand implementation.  It is strongly-typed with the assumption
    /// that the command being processed is for a song with an xml response, and in manner very particular to the XSTA
    /// service.
    /// </summary>
    public class XRelayCommand : ICommand
    {
        private readonly Action<XElement> _execute;
        private readonly Predicate<Object> _canExecute;

        /// <summary>
        /// Initializes a new instance of the <see cref="XRelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public XRelayCommand(Action<Object> execute) : this(execute, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="XRelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The status logic.</param>
        /// <exception cref="System.ArgumentNullException">If the execute argument is null.</exception>
        public XRelayCommand(Action<XElement> execute, Predicate<Object> canExecute = null)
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
            var xResponse = (XElement)parameter;
            if (xResponse != null)
            {
                // If we get a positive result execute the supplied command
                if (XmlServiceHelper.GetElementAttrValue(xResponse, "response", "result") == "ok")
                {
                    _execute(xResponse);
                }

                // Otherwise, send null
                else
                {
                    _execute(null);
                    PopUpFactory.CreateMessagePopUp(new Models.PopUpModel(Common.Base_NOTICE, XmlServiceHelper.GetElementValue(xResponse, "errmessage")), EPopUpActions.Ok);
                }
            }
        }
    }
}
