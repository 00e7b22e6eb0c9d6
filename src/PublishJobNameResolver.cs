/*
 * Turns %name% placeholders in trigger attributes into settings values. Only the exact,
 * case-sensitive name publishqueuename maps to the configured publish queue name, and any other
 * name throws NotSupportedException.
 */
using System;
using Microsoft.Azure.WebJobs;

namespace TELRIREX.Library.Publish.WebJob
{
    public class PublishJobNameResolver : INameResolver
    {
        private readonly IPublishJobSettings applicationSettings;

        public PublishJobNameResolver(IPublishJobSettings applicationSettings)
        {
            this.applicationSettings = applicationSettings;
        }

        public string Resolve(string name)
        {
            switch (name)
            {
                case "publishqueuename":
                    return applicationSettings.PublishQueueName;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
