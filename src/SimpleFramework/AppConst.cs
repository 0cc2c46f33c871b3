/*
 * App-wide settings. All are compile-time constants except ShowLog, a static that can be switched
 * on while the app runs.
 */
using UnityEngine;

namespace SimpleFramework {
    public class AppConst {
        public const string AppName = "happyrun";           //应用程序名称
        public const string AppMark = "happyrun";           //外部存储下的文件夹名
        public const bool MD5FileName = false;              //Lua文件名不做MD5
        public static bool ShowLog = false;                 //写日志文件 (UIHome的后门可打开)
        public const bool ShowFps = false;                  //显示FPS
    }
}
