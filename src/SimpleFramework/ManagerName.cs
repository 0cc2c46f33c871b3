/*
 * Constant object names for managers. Game holds the same GameManager string that GlobalGenerator
 * looks up to decide whether startup has already happened.
 */
using UnityEngine;

namespace SimpleFramework {
    public class ManagerName {
        public const string Lua = "LuaScriptMgr";
        public const string Game = "GameManager";
        public const string Timer = "TimeManager";
        public const string Music = "MusicManager";
        public const string Panel = "PanelManager";
        public const string Network = "NetworkManager";
        public const string Resource = "ResourceManager";
        public const string Thread = "ThreadManager";
    }
}
