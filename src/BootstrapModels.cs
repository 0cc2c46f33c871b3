/*
 * Startup subcommand that registers a new SocketProxy with the facade when it is executed.
 */
using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;

public class BootstrapModels : SimpleCommand {
	

   /// <summary>
   /// 调用所有模块通道
   /// </summary>
	public override void Execute(INotification notification) {
		
		Facade.RegisterProxy(new SocketProxy());
	}
}
