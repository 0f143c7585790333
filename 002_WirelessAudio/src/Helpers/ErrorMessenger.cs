/*
 * Turns an error code into a message looked up in the ErrorCode resources and writes it to the
 * application logger.
 */
namespace WirelessAudio.Helpers
{
    using System;
    using Logging;


    public static class ErrorMessenger
    {
        /// <summary>
        /// Logs the error message.
        /// Parses the error code and logs the corresponding error message.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        public static void HandleError(string errorCode)
        {
            string errorMessage = GetErrorMessage(errorCode);
            Logger.GetLogger.Error(errorMessage);
        }

        public static string GetErrorMessage(string errorCode)
        {
            string validationMessage = String.Empty;

            if (string.IsNullOrEmpty(errorCode))
            {
                validationMessage = "Empty error";
            }
            else
            {
                // The key is "Code_" plus the code; for example "42" looks up "Code_42". If no
                // such resource exists, the message becomes "Unknown error 42". A null or empty
                // code gives "Empty error" instead.
                validationMessage = (string)Resources.ErrorCode.ResourceManager.GetObject(string.Format("Code_{0}", errorCode));
                if (validationMessage == null)
                {
                    validationMessage = "Unknown error " + errorCode;
                }
            }

            return validationMessage;
        }
    }
}
