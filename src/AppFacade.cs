/*
 * Provides one shared PureMVC facade. Its controller maps the START_UP notification to
 * StartUpCommand, and helpers bind or unbind several notification names in one call. StartUp fires
 * that notification once and then drops the mapping, so the startup macro cannot run again through
 * this facade.
 */
using PureMVC.Patterns;
using UnityEngine;

//外观模式
public class AppFacade : Facade {
    private static AppFacade _instance;

    /// <summary>
    /// Created lazily on the first read; every later read returns the same object.
    /// </summary>
    public static AppFacade Instance {
        get {
            if (_instance == null) {
                _instance = new AppFacade();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 注册多个指令
    /// </summary>
    public void RegisterMultiCommand(SimpleCommand commandClassRef, params string[] notificationName) {
        // Only the runtime type of the given command object is registered; the instance itself is
        // not kept.
        for (int i = 0, count = notificationName.Length; i < count; i++) {
            RegisterCommand(notificationName[i], commandClassRef.GetType());
        }
    }

    /// <summary>
    /// 注册多个指令
    /// </summary>
    public void RegisterMultiCommand(System.Type commandType, params string[] notificationName) {
        for (int i = 0, count = notificationName.Length; i < count; i++) {
            RegisterCommand(notificationName[i], commandType);
        }
    }

    /// <summary>
    /// 移除多个指令
    /// </summary>
    public void RemoveMultiCommand(params string[] notificationName) {
        for (int i = 0, count = notificationName.Length; i < count; i++) {
            RemoveCommand(notificationName[i]);
        }
    } 
	
    /// <summary>
    /// 初始化控制器
    /// </summary>
    protected override void InitializeController() {
        base.InitializeController();
        RegisterCommand(NotiConst.START_UP, typeof(StartUpCommand));
    }

    /// <summary>
    /// 启动PureMVC
    /// </summary>
    public void StartUp() {		
		SendNotification(NotiConst.START_UP);
		RemoveMultiCommand(NotiConst.START_UP);
    }
}
