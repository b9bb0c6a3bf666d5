/*
 * Describes the side that supplies task providers to a given task service and exposes that
 * service.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace CR_ImportNamespace.Threading {
    public interface IBackgroundTaskServiceHost : IDisposable {
        IEnumerable<IBackgroundTaskProvider> RequestTaskProviders(IBackgroundTaskService owner);
        IBackgroundTaskService TaskService { get; }
    }
}
