/*
 * Empty PureMVC proxy known only by its NAME.
 */
using UnityEngine;
using PureMVC.Patterns;

/// <summary>
/// 网络数据代理
/// </summary>
public class SocketProxy : Proxy {
    public new const string NAME = "SocketProxy";

    public SocketProxy() : base(NAME) {
    }
}
