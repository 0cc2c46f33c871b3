/*
 * Builds the startup macro. It checks the runtime files first, then queues the model, command and
 * view-mediator bootstrap subcommands in that order.
 */
using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using SimpleFramework;

public class StartUpCommand : MacroCommand {
    ///<summary>
	/// 逻辑控制时只需要注册view，Configuration应该放置在view中
    /// </summary>
    protected override void InitializeMacroCommand()
    {
        base.InitializeMacroCommand();
        int state = Util.CheckRuntimeFile();
        // On either failure code the method returns before adding subcommands, so the macro runs
        // nothing.
        if (state == -1) {
            Debug.LogError("没有找到框架所需要的资源，单击Game菜单下Build xxx Resource生成！！");
            return;
        }
        else if (state == -2) {
            Debug.LogError("没有找到Wrap脚本缓存，单击Lua菜单下Gen Lua Wrap Files生成脚本！！");
            return;
        }

        AddSubCommand(typeof(BootstrapModels));
		AddSubCommand(typeof(BootstrapCommands));
		AddSubCommand(typeof(BootstrapViewMediators));
	}
}
