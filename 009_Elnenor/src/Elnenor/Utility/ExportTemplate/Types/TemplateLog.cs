using Elnenor.Library;
using Elnenor.MAM.Services;
using System;

namespace Elnenor.Utility.ExportTemplate.Types
{
    /// <summary>
    /// Logging helpers for templates, resolved from the service locator on every call.
    /// </summary>
    public static class TemplateLog
    {
        /// <summary>
        /// Writes a log message.
        /// Logs to Application Informer.
        /// </summary>
        public static void Log(String message)
        {
            // The service is looked up on each call rather than cached.
            var logService = ServiceLocator.GetService<IApplicationInformer>();

            logService.WriteLog(message);
        }

        /// <summary>
        /// Reports an exception with a message.
        /// Logs to Application Informer.
        /// </summary>
        public static void ExceptionMessage(String message, Exception exception)
        {
            var logService = ServiceLocator.GetService<IApplicationInformer>();
            // No sender is passed, only the message and the exception.
            logService.ExceptionMessage(null, new MtsExceptionArg(message, exception));
        }
    }
}
