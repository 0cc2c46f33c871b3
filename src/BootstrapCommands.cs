using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;

/// <summary>
/// Second sub-command of StartUpCommand: registers the game's commands.
/// </summary>
public class BootstrapCommands : SimpleCommand {
    public override void Execute(INotification notification) {
        Facade.RegisterCommand(NotiConst.DISPATCH_MESSAGE, typeof(SocketCommand));
    }
}
