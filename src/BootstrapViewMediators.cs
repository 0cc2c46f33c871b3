using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;

/// <summary>
/// 为什么要实现 里面这接口 SimpleCommand 命令模式，简单操作 执行Execute方法
///INotification 多重数据类型
/// </summary>
public class BootstrapViewMediators : SimpleCommand {
    public override void Execute(INotification noti) {
        // Needs an object named "GlobalGenerator" carrying AppView, which InitGameManager adds to
        // its own object.
        GameObject game = GameObject.Find("GlobalGenerator");
        AppView view = game.GetComponent<AppView>(); 
		Facade.RegisterMediator(new AppMediator(view)); 
	}
}
