/*
 * Lets the WebJobs host create job classes such as PublishQueueProcessor from the application's
 * service provider, so their constructors receive registered services.
 */
using System;
using Microsoft.Azure.WebJobs.Host;
using Microsoft.Extensions.DependencyInjection;

namespace TELRIREX.Library.Publish.WebJob
{
    public class PublishJobActivator : IJobActivator
    {
        private readonly IServiceProvider serviceProvider;

        public PublishJobActivator(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public T CreateInstance<T>()
        {
            // GetService returns default, which is null for classes, when T is not registered.
            return serviceProvider.GetService<T>();
        }
    }
}
