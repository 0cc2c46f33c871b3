using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;
using UnityEngine;

namespace SimpleFramework {
    /// <summary>
    /// 工具类: value conversion for what Lua hands back (Double, numeric String, Boolean or null),
    /// paths of the unpacked Lua tree, hashing.
    /// </summary>
    public static class Util {
        public static int Int(object o) {
            if (o == null) return 0;
            if (o is bool) return (bool)o ? 1 : 0;
            if (o is string) {
                string s = ((string)o).Trim();
                if (s.Length == 0) return 0;
                return (int)double.Parse(s, CultureInfo.InvariantCulture);
            }
            return Convert.ToInt32(o, CultureInfo.InvariantCulture);
        }

        public static float Float(object o) {
            if (o == null) return 0f;
            if (o is bool) return (bool)o ? 1f : 0f;
            if (o is string) {
                string s = ((string)o).Trim();
                return s.Length == 0 ? 0f : float.Parse(s, CultureInfo.InvariantCulture);
            }
            return Convert.ToSingle(o, CultureInfo.InvariantCulture);
        }

        public static bool Bool(object o) {
            if (o == null) return false;
            if (o is bool) return (bool)o;
            if (o is string) {
                string s = (string)o;
                return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            return Convert.ToDouble(o, CultureInfo.InvariantCulture) != 0;
        }

        /// <summary>
        /// 0 = ok. The editor checks (-1 framework resources, -2 Lua wrap cache) do not apply to a player build.
        /// </summary>
        public static int CheckRuntimeFile() {
            return 0;
        }

        /// <summary>
        /// 取得Lua路径: the unpacked Lua tree under the persistent data path, ending in "/".
        /// </summary>
        public static string LuaPath() {
            return Application.persistentDataPath + "/lua/";
        }

        public static void createDirectory(string path) {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Calls the Lua global module.func(args...) through the LuaManager's state; its results, or null
        /// (logged) when there is no such function or no Lua state yet.
        /// </summary>
        public static object[] CallMethod(string module, string func, params object[] args) {
            LuaManager manager = LuaManager.Instance;
            if (manager == null || manager.getMgr() == null) {
                Debug.LogError("Util.CallMethod: no Lua state for " + module + "." + func);
                return null;
            }
            string funcName = module + "." + func;
            LuaInterface.LuaFunction f = manager.getMgr().GetLuaFunction(funcName);
            if (f == null) {
                Debug.LogError("Util.CallMethod: no Lua function " + funcName);
                return null;
            }
            object[] r = f.Call(args);
            f.Dispose();
            return r;
        }

        /// <summary>
        /// HashToMD5Hex
        /// </summary>
        public static string md5(string source) {
            byte[] data = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(source));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        /// <summary>
        /// The hashed name of a file, kept in the same folder: only the name part is hashed.
        /// </summary>
        public static string md5FileName(string path) {
            string dir = Path.GetDirectoryName(path);
            string name = md5(Path.GetFileNameWithoutExtension(path)) + Path.GetExtension(path);
            return string.IsNullOrEmpty(dir) ? name : dir.Replace('\\', '/') + "/" + name;
        }
    }
}
