/*
 * Shows the updater's progress on an AppView. The mediator listens for the message, extract,
 * download and progress notifications and passes each one's body as text to View.UpdateMessage, or
 * the notification's name when the body is null.
 */
using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using System.Collections.Generic;

public class AppMediator : Mediator {
    public new const string NAME = "AppMediator";

    public AppMediator(AppView view) : base(NAME, view) {
    }

    AppView View {
        get { return (AppView)ViewComponent; }
    }

    /// <summary>
    /// 监听的消息
    /// </summary>
    public override IList<string> ListNotificationInterests() {
        List<string> list = new List<string>();
        list.Add(NotiConst.UPDATE_MESSAGE);
        list.Add(NotiConst.UPDATE_EXTRACT);
        list.Add(NotiConst.UPDATE_DOWNLOAD);
        list.Add(NotiConst.UPDATE_PROGRESS);
        return list;
    }

    public override void HandleNotification(INotification notification) {
        View.UpdateMessage(notification.Body == null ? notification.Name : notification.Body.ToString());
    }
}
