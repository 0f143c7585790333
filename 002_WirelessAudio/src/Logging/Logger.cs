/*
 * A single shared Logger forwards messages to a log4net ILog, and every call checks the static
 * dummy flag first, so calls do nothing while it is set. Clearing the flag the first time runs
 * log4net's BasicConfigurator, which sends output to the console; later changes only switch
 * writing on or off.
 */
using System;
using log4net;

namespace WirelessAudio.Logging
{
    /// <summary>
    /// The program's log, written through log4net. Until IsDummyLogger is set to false, nothing is written.
    /// </summary>
    public class Logger
    {
        private static readonly Logger _instance = new Logger();
        private static bool _isDummyLogger = true;
        private static bool _configured;
        private readonly ILog _log = LogManager.GetLogger(typeof(Logger));

        public static bool IsDummyLogger
        {
            get { return _isDummyLogger; }
            set
            {
                _isDummyLogger = value;
                // _configured keeps Configure from running again when the flag goes back to true
                // and then to false.
                if (!value && !_configured)
                {
                    _configured = true;
                    log4net.Config.BasicConfigurator.Configure();
                }
            }
        }

        public static Logger GetLogger
        {
            get { return _instance; }
        }

        public void Debug(string message)
        {
            if (!_isDummyLogger) _log.Debug(message);
        }

        public void Warn(string message)
        {
            if (!_isDummyLogger) _log.Warn(message);
        }

        public void Error(string message)
        {
            if (!_isDummyLogger) _log.Error(message);
        }

        public void Error(Exception exception)
        {
            if (!_isDummyLogger) _log.Error(exception);
        }

        public void Error(string message, Exception exception)
        {
            if (!_isDummyLogger) _log.Error(message, exception);
        }
    }
}
