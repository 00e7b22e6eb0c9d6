using System;
using Microsoft.Extensions.DependencyInjection;

namespace TELRIREX.Library.Utility.Extensions
{
    public static class ServiceScopeExtensions
    {
        /// <summary>
        /// Creates the DI scope for one message. The operation id is already in the caller's log lines.
        /// </summary>
        public static IServiceScope CreateScope(this IServiceProvider serviceProvider, string operationId)
        {
            return serviceProvider.CreateScope();
        }
    }
}
