/*
 * Notification configurations are storage data models with a priority that show themselves through
 * a modal panel. ShowNotification is an enumerator run as a coroutine and reports completion
 * through onComplete. The generic form takes a concrete panel type.
 */
using System;
using System.Collections;
using PRIBEVAN.Storage;
using JetBrains.Annotations;
using Model;

namespace PRIBEVAN.Notifications
{
    [DataModel(0, DataModelMode.DontSave, null, new Type[] { })]
    public interface INotificationConfig : IStorage, IPriority
    {
        // May be null.
        [CanBeNull]
        string Panel { get; }
        IEnumerator ShowNotification(AbstractModalPanel panel, string ruleName, Action<INotificationConfig> onComplete, CancellationToken token);
    }

    public interface INotificationConfig<TPanel> : INotificationConfig where TPanel : AbstractModalPanel, new()
    {
        IEnumerator ShowNotification(TPanel panel, string ruleName, Action<INotificationConfig> onComplete, CancellationToken token);
    }
}
